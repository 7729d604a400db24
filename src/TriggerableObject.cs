/*
 * Base for moving objects that react to trigger contact and then remove themselves. Start grows
 * the object from zero. OnEnable runs a lifetime watch that destroys the object if it never
 * reaches the screen within a time limit, or some time after it leaves the screen; once the object
 * is seen, the watch lifts its Health's in-view invulnerability. A valid contact or the Health's
 * Dead event marks it dead, shrinks it with particles through Hit and Despawn, and then calls Die
 * with the cause; subclasses override the checks and Die to filter contacts and add effects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public abstract class TriggerableObject : MovingObject
{
    [SerializeField] protected ParticleSystem hitParticles;

    /// <summary>
    /// Passed to Die so subclasses can react by cause; Obstacle pays out only for ZeroHealth.
    /// </summary>
    protected enum DeathCauses { OutOfScreen, Collision, ZeroHealth }

    protected Camera camera;
    protected Health health;
    /// <summary>
    /// Set once a death begins, so later triggers and the lifetime watch don't start a second one;
    /// cleared on enable.
    /// </summary>
    protected bool isDead;

    public ParticleSystem HitParticles 
    {
        get { return hitParticles; }
        protected set { hitParticles = value; }
    }

    protected virtual void Awake()
    {
        // IsInView projects positions against the camera found here.
        camera = FindObjectOfType<Camera>();
    }

    protected virtual void Start()
    {
        StartCoroutine(Spawn());
    }

    protected virtual void OnEnable()
    {
        isDead = false;
        StartCoroutine(KeepAlive());
    }

    /// <summary>
    /// The do-while runs at least one frame; the object starts at zero scale and grows linearly to
    /// its size over 0.2 s, with Lerp clamping past the end.
    /// </summary>
    protected virtual IEnumerator Spawn()
    {
        float time = 0;
        Vector3 targetSize = transform.localScale;

        transform.localScale = Vector3.zero;

        do
        {
            time += Time.deltaTime;
            transform.localScale = Vector3.Lerp(Vector3.zero, targetSize, time / 0.2f);
            yield return null;
        }
        while (time < 0.2f);
    }

    IEnumerator KeepAlive()
    {
        float time = 0;

        // First phase: wait until the object enters the screen or the max time passes.
        while (time < GameCore.TriggerableObjectsInViewMaxTime && !IsInView(gameObject))
        {
            time += Time.deltaTime;
            yield return null;
        }

        // If it never became visible, it dies as OutOfScreen at once, without the shrink
        // animation.
        if(!IsInView(gameObject))
        {
            if (!isDead && gameObject.activeInHierarchy)
            {
                Die(DeathCauses.OutOfScreen);
            }

            yield break;
        }

        // SetHealth makes a Health invulnerable while the object is off-screen; being seen lifts
        // that.
        if(health != null)
        {
            health.IsInvulnerableByInView = false;
        }

        // Waits while visible; the timer after it gives a grace period once the object leaves the
        // screen.
        while(IsInView(gameObject))
        {
            yield return null;
        }

        time = 0;

        while (time < GameCore.TriggerableObjectsDestroyOffsetTime)
        {
            time += Time.deltaTime;

            yield return null;
        }

        // Skipped if a collision or health death has already begun.
        if (!isDead && gameObject.activeInHierarchy)
        {
            Die(DeathCauses.OutOfScreen);
        }
    }

    bool IsInView(GameObject toCheck)
    {
        Vector3 point = camera.WorldToScreenPoint(toCheck.transform.position);

        // A negative z means the point is behind the camera; the bounds are in pixels, and points
        // exactly on an edge still count as in view.
        if (point.z < 0)
        {
            return false;
        }

        if ((point.x < 0) || (point.x > Screen.width) ||
            (point.y < 0) || (point.y > Screen.height))
        {
            return false;
        }

        return true;
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        if (isDead)
        {
            return;
        }

        if (CheckValidCollider(other))
        {
            ValidCollision(other);
        }        
    }

    protected virtual bool CheckValidCollider(Collider other)
    {
        if (!enabled || !gameObject.activeInHierarchy || 
            !other.enabled || !other.gameObject.activeInHierarchy)
        {
            return false;
        }

        // Rejects UI targets and other triggerable objects, so obstacles and pickups never react
        // to each other.
        if (other.gameObject.GetComponent<UITarget>() || 
            other.gameObject.GetComponentInParent<TriggerableObject>())
        {
            return false;
        }

        return true;
    }

    protected virtual void ValidCollision(Collider other)
    {
        // Marked dead at once, so a second trigger during the shrink is ignored.
        isDead = true;
        StartCoroutine(Hit(DeathCauses.Collision));
    }

    /// <summary>
    /// Moves the Dead subscription from the old Health to the new one, so only the latest Health
    /// can kill this object; passing null only unsubscribes.
    /// </summary>
    public void SetHealth(Health newHealth)
    {
        if (health != null)
        {
            health.Dead -= DieFromHealth;
        }

        health = newHealth;

        if (health != null && !IsInView(gameObject))
        {
            health.IsInvulnerableByInView = true;
        }

        if(health != null)
        {
            health.Dead += DieFromHealth;
        }
    }

    void DieFromHealth()
    {
        isDead = true;
        StartCoroutine(Hit(DeathCauses.ZeroHealth));
    }

    protected virtual IEnumerator Hit(DeathCauses deathCause)
    {
        // Waits for the whole shrink before Die destroys the object.
        yield return Despawn();
              
        Die(deathCause);
    }

    protected virtual IEnumerator Despawn()
    {
        float time = 0;
        Vector3 currentScale = transform.localScale;

        if (hitParticles != null)
        {
            Instantiate(hitParticles, transform.position, transform.rotation);
        }

        do
        {
            time += Time.deltaTime;
            // Shrinks linearly from the scale at death to zero over
            // TriggerableObjectsShrinkDuration seconds, lasting at least one frame.
            transform.localScale = Vector3.Lerp(currentScale, Vector3.zero, time / GameCore.TriggerableObjectsShrinkDuration);
            yield return null;
        }
        while (time < GameCore.TriggerableObjectsShrinkDuration);
    }

    protected virtual void Die(DeathCauses deathCause)
    {
        isDead = true;
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        // Unhooks so a Health that outlives this object no longer calls into it.
        if(health != null)
        {
            health.Dead -= DieFromHealth;
        }
    }
}

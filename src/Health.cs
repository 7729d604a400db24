/*
 * Tracks hit points for an aircraft, an obstacle or the player. Initialize builds the maximum from
 * the owner's data, scaled by difficulty for non-players, registers with the owner and syncs the
 * view invulnerability flag; Awake runs it, and it can run again for a respawn. AlterHealth blocks
 * damage while invulnerable, clamps the value and reports the real change, then plays shake and
 * flash effects and adjusts the run score. At zero it calls Die. Die fires Dead once, turns
 * colliders off and stops particles; a player is deactivated so EnableGraphics can revive it, and
 * anything else is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Health : MonoBehaviour
{
    /// <summary>
    /// The value passed is the change after clamping, not the amount requested, and it is 0 when
    /// Initialize runs.
    /// </summary>
    public delegate void OnHealthChange(float value);
    public event OnHealthChange HealthAltered;

    public event System.Action Dead;

    private Transform mainTransform;

    public float CurrentHealth { get; private set; }

    public bool IsImmortal { get; set; }

    public bool IsInvulnerableByEffect { get; set; }
    public bool IsInvulnerableByInView { get; set; }
    public bool IsInvulnerableByApproaching { get; set; }

    private float maxHealth;

    private bool isPlayer;
    private bool isInvulnerableByView;
    private bool isInvulnerableByRespawn;
    private bool destroyed;
    private bool flashing;
    private Collider[] disabledColliders;

    /// <summary>
    /// Any single flag blocks damage; healing still goes through.
    /// </summary>
    public bool IsInvulnerable => isInvulnerableByView
        || IsInvulnerableByEffect || isInvulnerableByRespawn
        || IsInvulnerableByInView || IsInvulnerableByApproaching;

    public float HealthPercentage => maxHealth > 0 ? CurrentHealth / maxHealth : 0;

    /// <summary>
    /// Looked up on each access; None when no FactionSelector is present.
    /// </summary>
    public GameCore.Faction Faction => GetComponent<FactionSelector>()?.Faction ?? GameCore.Faction.None;


    private void Awake()
    {
        Initialize();
    }

    public void Initialize()
    {
        Aircraft aircraft = GetComponent<Aircraft>();
        Obstacle obs = GetComponent<Obstacle>();
        // Decides both the health multiplier and whether death deactivates or destroys the object.
        isPlayer = GetComponent<PlayerInputHandler>() != null;

        //Si es jugador el multiplicador de vida es 1
        //Si es enemigo depende de la dificultad
        float enemyMultiplier = isPlayer ? 1 : GameCore.CurrentRunData.Difficulty.EnemyHealthMultiplier;

        if (aircraft != null)
        {
            mainTransform = aircraft.GetComponentInChildren<AircraftBody>()?.transform;
            // Missing Data gives null and then 0, which becomes 1 below; TotalHealth 50 with
            // multiplier 1.5 gives 75.
            maxHealth = aircraft.Data?.TotalHealth * enemyMultiplier ?? 0;
            aircraft.SetHealth(this);
        }
        else if (obs != null)
        {
            maxHealth = obs.Data?.TotalHealth * enemyMultiplier ?? 0;
            obs.SetHealth(this);
        }

        // A maximum of 1 means one hit of any size kills the object, and HealthPercentage never
        // divides by zero.
        if (maxHealth == 0)
        {
            maxHealth = 1;
        }

        if (mainTransform == null)
        {
            mainTransform = transform;
        }

        // Removing the handler first keeps repeat calls from adding it twice; the direct call sets
        // the flag at once.
        GameCore.CurrentViewChanged -= CameraViewChanged;
        GameCore.CurrentViewChanged += CameraViewChanged;
        CameraViewChanged();

        CurrentHealth = maxHealth;
        // Clearing destroyed lets Die run again after a revive.
        destroyed = false;

        HealthAltered?.Invoke(0);
    }

    void CameraViewChanged()
    {
        isInvulnerableByView = GameCore.CurrentFlightMode == GameCore.View.Transitioning;
    }

    /// <summary>
    /// Returns an enumerator, so the caller must start it as a coroutine; the flag is cleared once
    /// the wait ends.
    /// </summary>
    public IEnumerator GiveRespawnInvulnerability()
    {
        isInvulnerableByRespawn = true;

        yield return new WaitForSeconds(GameCore.RespawnInvulnerabilityTime);

        isInvulnerableByRespawn = false;
    }

    public void AlterHealth(float value, bool alterScore = false, GameCore.Faction causeFaction = GameCore.Faction.None)
    {
        if (value < 0 && IsInvulnerable)
        {
            return;
        }

        float old = CurrentHealth;
        float alteration = 0;

        // With IsImmortal set, the floor is 1, so health cannot reach 0; from 10, a change of -15
        // gives 0 (-10 reported), or 1 (-9 reported) when immortal.
        CurrentHealth = Mathf.Clamp(CurrentHealth + value, IsImmortal ? 1 : 0, maxHealth);

        alteration = CurrentHealth - old;
        HealthAltered?.Invoke(alteration);

        if (alteration < 0)
        {
            //Shake animación cámara
            Animator shakeAnim = mainTransform.gameObject.GetComponent<AircraftBody>()?.GetComponent<Animator>();
            if (shakeAnim != null)
            {
                shakeAnim.SetTrigger(GameCore.AnimatorShakeTriggerName);
            }

            StartCoroutine(FlashingEffect());

            if (alterScore)
            {
                // Player damage passes the negative change, which lowers the score; for damage to
                // an enemy or obstacle the sign is flipped, so -10 becomes AlterScore(10).
                switch (Faction)
                {
                    case GameCore.Faction.Player:
                        if (causeFaction == GameCore.Faction.Enemy || causeFaction == GameCore.Faction.Obstacle)
                        {
                            GameCore.CurrentRunData.AlterScore(alteration, RunData.AlterationCause.PlayerDamaged);
                        }
                        break;
                    case GameCore.Faction.Enemy:
                    case GameCore.Faction.Obstacle:
                        GameCore.CurrentRunData.AlterScore(-alteration, RunData.AlterationCause.OtherDamaged);
                        break;
                }
            }
        }

        // Repeat calls at zero reach Die again, which returns early because destroyed is already
        // set.
        if (CurrentHealth == 0)
        {
            Die();
        }
    }

    IEnumerator FlashingEffect()
    {
        var renderers = GetComponentsInChildren<MeshRenderer>();
        Material[] origMats = new Material[renderers.Length];
        for (int i = 0; i < renderers.Length; i++)
        {
            origMats[i] = renderers[i].sharedMaterial;

            // A renderer already showing the hit material means another flash is still running, so
            // this run stops and leaves the restoring to that one.
            if (origMats[i] != GameCore.HitMaterial)
            {
                flashing = true;
                renderers[i].sharedMaterial = GameCore.HitMaterial;
            }
            else
            {
                yield break;
            }
        }

        // Realtime wait, so the flash still ends while timeScale is 0.
        yield return new WaitForSecondsRealtime(GameCore.HitFlashDuration);

        for (int i = 0; i < renderers.Length; i++)
        {
            // Renderers can be destroyed during the wait, because non-players are destroyed one
            // second after death.
            if (renderers[i] != null && origMats[i] != null)
            {
                renderers[i].sharedMaterial = origMats[i];
            }
        }

        flashing = false;
    }

    IEnumerator HitStop()
    {
        // Saves the current time scale so the finally block puts it back after the pause.
        float t = Time.timeScale;
        try
        {
            Time.timeScale = 0f;
            yield return new WaitForSecondsRealtime(GameCore.HitStopDuration);
        }
        finally
        {
            Time.timeScale = t;
        }
    }

    void Die()
    {
        if (destroyed)
        {
            return;
        }

        destroyed = true;

        Dead?.Invoke();

        // Colliders go off at once; particles stop after 0.2 seconds.
        StartCoroutine(DisableGraphics(0.2f));

        if (isPlayer)
        {
            StartCoroutine(SafeDisable());
        }
        else
        {
            Destroy(gameObject, 1f);
        }
    }

    IEnumerator DisableGraphics(float time)
    {
        // Includes inactive children, so colliders that were already disabled are found, and they
        // are then left out of the saved list.
        var cols = mainTransform.gameObject.GetComponentsInChildren<Collider>();
        // Kept so that a revive enables again just these, once the object is inactive.
        disabledColliders = System.Array.FindAll(cols, e => e.enabled);
        foreach (var e in cols)
        {
            e.enabled = false;
        }

        yield return new WaitForSeconds(time);

        var parts = GetComponentsInChildren<ParticleSystem>();
        foreach (var p in parts)
        {
            p.Stop();
        }
    }

    IEnumerator SafeDisable()
    {
        // Deactivating stops this object's coroutines, so waiting for the flash lets the original
        // materials come back first.
        while (flashing)
        {
            yield return null;
        }

        gameObject.SetActive(false);
    }

    public void EnableGraphics()
    {
        // If Die never ran, every child collider is enabled instead.
        var cols = disabledColliders ?? GetComponentsInChildren<Collider>();
        foreach (var e in cols)
        {
            e.enabled = true;
        }

        var rens = GetComponentsInChildren<MeshRenderer>();
        foreach (var r in rens)
        {
            r.enabled = true;
        }

        var parts = GetComponentsInChildren<ParticleSystem>();
        foreach (var p in parts)
        {
            p.Play();
        }

        // Turns the object back on, which undoes SafeDisable.
        gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
        GameCore.CurrentViewChanged -= CameraViewChanged;
    }
}

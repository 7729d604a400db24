/*
 * Moves an aircraft body from its input handler and runs its evasion, a timed window in which
 * every collider under the body is switched off. Awake makes sure the part containers exist and
 * that each weapons container carries a weapons controller set to its slot. Start then caches the
 * animator and the first wings and shield found among the children. Input reaches Move and
 * ActivateEvasion only while AircraftPart keeps them subscribed to the current handler. The
 * cooldown times feed EvasionCharge and IsEvasionInCooldown, and OnDisable undoes an evasion that
 * was cut short.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Animator))]
[ExecuteAlways]
public class AircraftBody : AircraftPart
{
    public ParticleSystem DeathParticles
    {
        get { return deathParticles; }
    }
    public GameObject WingsContainer
    {
        get { return wingsContainer; }
    }
    public GameObject PrimaryWeaponsContainer
    {
        get { return primaryWeaponsContainer; }
    }
    public GameObject SecondaryWeaponsContainer
    {
        get { return secondaryWeaponsContainer; }
    }
    public GameObject ShieldContainer
    {
        get { return shieldContainer; }
    }
    public GameObject SpecialActionContainer
    {
        get { return specialActionContainer; }
    }
    /// <summary>
    /// Fraction of the cooldown already elapsed, or 1 when no cooldown is running. Example: with a
    /// cooldown of 4 s and an evasion 1 s ago, this gives 1 / 4 = 0.25.
    /// </summary>
    public float EvasionCharge
    {
        get { return IsEvasionInCooldown ? (Time.time - lastEvasionTime) / aircraft.EvasionCooldown : 1.0f; }
    }
    public bool IsEvasionInCooldown
    {
        get
        {
            return Time.time < evasionCooldownEndTime;
        }
    }
    /// <summary>
    /// Seconds the death effect needs to finish: its emission duration plus the constant start
    /// lifetime of its last particles, e.g. 2 + 1.5 = 3.5. It is 0 when no death particles are set.
    /// Only the constant part of the lifetime curve is read.
    /// </summary>
    public float DestroyTime
    {
        get { return deathParticles != null ? deathParticles.main.duration + deathParticles.main.startLifetime.constant : 0; }
    }

    [SerializeField]
    protected ParticleSystem deathParticles;
    [SerializeField]
    protected GameObject wingsContainer;
    [SerializeField]
    protected GameObject primaryWeaponsContainer;
    [SerializeField]
    protected GameObject secondaryWeaponsContainer;
    [SerializeField]
    protected GameObject shieldContainer;
    [SerializeField]
    protected GameObject specialActionContainer;

    protected Animator animator;
    protected AircraftWings wings;
    protected AircraftShield shield;

    protected bool animateEvasion;
    protected bool transitioning;

    /// <summary>
    /// evasionCooldownEndTime gates new evasions, and lastEvasionTime is the start point
    /// EvasionCharge measures from.
    /// </summary>
    protected float evasionCooldownEndTime;
    protected float lastEvasionTime;
    /// <summary>
    /// Colliders switched off by the latest evasion, kept so OnDisable can switch them back on
    /// after the coroutine is stopped.
    /// </summary>
    protected Collider[] evasionColliders;

    private const string WINGS_CONT_NAME = "Wings";
    private const string PRIM_WPN_CONT_NAME = "PrimaryWeapons";
    private const string SEC_WPN_CONT_NAME = "SecondaryWeapons";
    private const string SHIELD_CONT_NAME = "Shield";
    private const string SPECIAL_ACTION_CONT_NAME = "SpecialAction";

    /// <summary>
    /// CreateContainer keeps any container assigned in the inspector and only builds the missing
    /// ones under this transform. This happens in Awake, so the children exist before Start
    /// searches them.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        CreateContainer(ref wingsContainer, WINGS_CONT_NAME);
        CreateContainer(ref primaryWeaponsContainer, PRIM_WPN_CONT_NAME);
        CreateContainer(ref secondaryWeaponsContainer, SEC_WPN_CONT_NAME);
        CreateContainer(ref shieldContainer, SHIELD_CONT_NAME);
        CreateContainer(ref specialActionContainer, SPECIAL_ACTION_CONT_NAME);

        // A controller is added only where none exists, so a controller already on the container
        // keeps its own slot.
        if (primaryWeaponsContainer.GetComponent<AircraftWeaponsController>() == null)
        {
            AircraftWeaponsController controller = primaryWeaponsContainer.AddComponent<AircraftWeaponsController>();
            if (controller != null)
            {
                controller.Slot = AircraftWeaponData.WeaponSlot.Primary;
            }
        }

        if (secondaryWeaponsContainer.GetComponent<AircraftWeaponsController>() == null)
        {
            AircraftWeaponsController controller = secondaryWeaponsContainer.AddComponent<AircraftWeaponsController>();
            if (controller != null)
            {
                controller.Slot = AircraftWeaponData.WeaponSlot.Secondary;
            }
        }

        // The body starts in cooldown, so it cannot evade right after spawning. Because + binds
        // before ??, a missing aircraft makes the whole sum null, and the end time becomes 0,
        // which means no cooldown.
        lastEvasionTime = Time.time;
        evasionCooldownEndTime = lastEvasionTime + aircraft?.EvasionCooldown ?? 0;
        animateEvasion = true;
    }
    /// <summary>
    /// These are cached once, after every Awake has run. ActivateEvasion depends on wings and
    /// shield, so a part added later is not seen.
    /// </summary>
    protected virtual void Start()
    {
        animator = GetComponent<Animator>();
        wings = GetComponentInChildren<AircraftWings>();
        shield = GetComponentInChildren<AircraftShield>();
    }

    protected override void StartListeningToInputHandlerEvents()
    {
        if (inputHandler != null)
        {
            inputHandler.MovementChange += Move;
            inputHandler.EvasionActivate += ActivateEvasion;
        }
    }
    protected override void StopListeningToInputHandlerEvents()
    {
        if (inputHandler != null)
        {
            inputHandler.MovementChange -= Move;
            inputHandler.EvasionActivate -= ActivateEvasion;
        }
    }

    /// <summary>
    /// Feeds the raw input to the animator's PosX and PosY, then moves in local space at
    /// MovementSpeed units per second for each unit of input. Clamping happens only when the caller
    /// asks for it.
    /// </summary>
    private void Move(GameCore.View view, Vector3 movement, bool checkBoundaries)
    {
        animator.SetFloat("PosX", movement.x);
        animator.SetFloat("PosY", movement.y);
        transform.localPosition += movement * aircraft.MovementSpeed * Time.deltaTime;

        if (checkBoundaries)
        {
            CheckBoundaries(view);
        }
    }
    /// <summary>
    /// Clamps the world position into the play area, one axis at a time. The near Z limit depends
    /// on who drives the body: PlayAreaZMin for a player handler and PlayAreaEnemyZLimit for any
    /// other handler. Move changes the local position, but this reads and writes the world
    /// position.
    /// </summary>
    private void CheckBoundaries(GameCore.View view)
    {
        float newZ = float.MinValue;
        if (inputHandler is PlayerInputHandler playerInput)
        {
            newZ = GameCore.PlayAreaZMin;
        }
        else
        {
            newZ = GameCore.PlayAreaEnemyZLimit;
        }

        if (transform.position.x < GameCore.PlayAreaXMin)
        {
            transform.position = new Vector3(GameCore.PlayAreaXMin, transform.position.y, transform.position.z);
        }
        else if (transform.position.x > GameCore.PlayAreaXMax)
        {
            transform.position = new Vector3(GameCore.PlayAreaXMax, transform.position.y, transform.position.z);
        }

        if (transform.position.y < GameCore.PlayAreaYMin)
        {
            transform.position = new Vector3(transform.position.x, GameCore.PlayAreaYMin, transform.position.z);
        }
        else if (transform.position.y > GameCore.PlayAreaYMax)
        {
            transform.position = new Vector3(transform.position.x, GameCore.PlayAreaYMax, transform.position.z);
        }

        if (transform.position.z < newZ)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, newZ);
        }
        else if (transform.position.z > GameCore.PlayAreaZMax)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, GameCore.PlayAreaZMax);
        }
    }

    /// <summary>
    /// An evasion starts only when the body has no shield child, has wings and is out of cooldown.
    /// The cooldown restarts at once, so repeated input is ignored until it ends.
    /// </summary>
    private void ActivateEvasion()
    {
        if(shield == null && wings != null && !IsEvasionInCooldown)
        {
            lastEvasionTime = Time.time;
            evasionCooldownEndTime = lastEvasionTime + aircraft.EvasionCooldown;

            // Subclasses clear animateEvasion to drive their own visuals instead of the Evasion
            // trigger.
            if (animateEvasion)
            {
                animator.SetTrigger("Evasion");
            }
            StartCoroutine(EvadeInvincibility());
        }
    }
    /// <summary>
    /// Disables all colliders under the body and flags the aircraft as evading for
    /// EvasionInvincibilityTime seconds, then restores both. Only the colliders collected at the
    /// start are re-enabled, so colliders added during the window are not touched.
    /// </summary>
    protected virtual IEnumerator EvadeInvincibility()
    {
        Collider[] colliders = GetComponentsInChildren<Collider>();
        evasionColliders = colliders;
        foreach (Collider collider in colliders)
        {
            if (collider != null)
            {
                collider.enabled = false;
            }
        }
        aircraft.IsEvading = true;

        yield return new WaitForSeconds(aircraft.EvasionInvincibilityTime);

        aircraft.IsEvading = false;
        foreach (Collider collider in colliders)
        {
            if (collider != null)
            {
                collider.enabled = true;
            }
        }
    }

    /// <summary>
    /// Stopping coroutines would leave an evasion's colliders disabled, so they are enabled again
    /// here, and IsEvading is cleared so the flag cannot stay set.
    /// </summary>
    protected virtual void OnDisable()
    {
        StopAllCoroutines();
        if (aircraft != null)
        {
            if (aircraft.IsEvading)
            {
                foreach (Collider collider in evasionColliders)
                {
                    if (collider != null)
                    {
                        collider.enabled = true;
                    }
                }
            }
            aircraft.IsEvading = false;
        }
    }
}

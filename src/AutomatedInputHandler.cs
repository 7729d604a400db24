/*
 * Drives an aircraft from behaviour objects instead of a player. SetAI stores up to six mode
 * objects once, and StartAIRoutines waits until they are set, then starts each one that is present
 * as a coroutine that receives this handler. OnEnable caches the aircraft parts, starts a
 * coroutine that polls for Health and hooks its Dead event, and then runs ExecuteInitialization,
 * which subclasses override to delay the AI start. Update and the public Activate wrappers act
 * only once isAIStarted is true. StopAIRoutines halts every coroutine and either brings movement
 * to zero or keeps pushing forward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class AutomatedInputHandler : InputHandler
{
    protected MoveMode movementAI;
    protected PrimaryFireMode primaryFireAI;
    protected SecondaryFireMode secondaryFireAI;
    protected ShieldMode shieldAI;
    protected EvasionMode evasionAI;
    protected SpecialMode specialActionAI;

    protected Health health;
    protected Aircraft aircraft;
    protected AircraftBody body;
    protected AircraftShield shield;

    /// <summary>
    /// Latches after the first successful SetAI; later calls return false and leave the modes
    /// unchanged.
    /// </summary>
    protected bool isAISet;
    protected bool isAIStarted;

    /// <summary>
    /// Lets outside code write the raw input, which InputHandler.Update smooths into
    /// movementDirection on frames where this Update reaches the base call.
    /// </summary>
    public Vector3 InputMovement { get => inputMovement; set => inputMovement = value; }

    /// <summary>
    /// Any argument may be null; StartAIRoutines skips each null mode.
    /// </summary>
    public bool SetAI(MoveMode movementAI, PrimaryFireMode primaryFireAI, SecondaryFireMode secondaryFireAI, ShieldMode shieldAI, EvasionMode evasionAI, SpecialMode specialActionAI)
    {
        if (isAISet)
        {
            return false;
        }

        this.movementAI = movementAI;
        this.primaryFireAI = primaryFireAI;
        this.secondaryFireAI = secondaryFireAI;
        this.shieldAI = shieldAI;
        this.evasionAI = evasionAI;
        this.specialActionAI = specialActionAI;

        isAISet = true;

        return true;
    }

    protected virtual void OnEnable()
    {
        // Searched in children, so the parts can sit below this object; EnemyInputHandler reads
        // aircraft and body.
        aircraft = GetComponentInChildren<Aircraft>();
        body = GetComponentInChildren<AircraftBody>();
        shield = GetComponentInChildren<AircraftShield>();

        // Health may not be attached yet on enable, so GetHealth looks it up each frame instead of
        // once here.
        StartCoroutine(GetHealth());

        ExecuteInitialization();
    }

    protected virtual void ExecuteInitialization()
    {
        StartCoroutine(StartAIRoutines());
    }

    /// <summary>
    /// Polls this same object once per frame until a Health appears, then subscribes StopAIRoutines
    /// so death stops the AI. It runs on this behaviour, so StopAllCoroutines in StopAIRoutines
    /// also ends it if it is still polling.
    /// </summary>
    protected IEnumerator GetHealth()
    {
        while (health == null)
        {
            health = GetComponent<Health>();
            yield return null;
        }

        health.Dead += StopAIRoutines;
    }

    protected IEnumerator StartAIRoutines()
    {
        // Waits a frame at a time, so SetAI may be called after the object is enabled.
        while (!isAISet)
        {
            yield return null;
        }

        if (movementAI != null)
        {
            StartCoroutine(movementAI.Move(this));
        }

        if (primaryFireAI != null)
        {
            StartCoroutine(primaryFireAI.Shoot(this));
        }

        if (secondaryFireAI != null)
        {
            StartCoroutine(secondaryFireAI.Shoot(this));
        }

        // Shield and evasion exclude each other: the shield mode runs only when a shield part was
        // found in OnEnable, and the evasion mode only when none was.
        if (shield != null)
        {
            if (shieldAI != null)
            {
                StartCoroutine(shieldAI.Shield(this));
            }
        }
        else
        {
            if (evasionAI != null)
            {
                StartCoroutine(evasionAI.Evade(this));
            }
        }

        if (specialActionAI != null)
        {
            StartCoroutine(specialActionAI.Special(this));
        }

        // Set only after all routines have started, which opens Update and the Activate wrappers.
        isAIStarted = true;
    }

    protected override void Update()
    {
        // Without a movement mode the smoothed movement is never computed or sent from here.
        if (!isAIStarted || movementAI == null)
        {
            return;
        }

        base.Update();

        ChangeMovement(GameCore.CurrentFlightMode, movementDirection, false);
    }

    /// <summary>
    /// Declared with new, so these hide the protected base methods, and calls made through this
    /// type are dropped until the AI has started or after it stops.
    /// </summary>
    public new void ActivatePrimaryFire()
    {
        if (isAIStarted)
        {
            base.ActivatePrimaryFire();
        }
    }
    
    public new void ActivateSecondaryFire()
    {
        if (isAIStarted)
        {
            base.ActivateSecondaryFire();
        }
    }

    public new void ActivateShield()
    {
        if (isAIStarted)
        {
            base.ActivateShield();
        }
    }

    public new void ActivateEvasion()
    {
        if (isAIStarted)
        {
            base.ActivateEvasion();
        }
    }

    public new void ActivateSpecialAction(GameCore.View view)
    {
        if (isAIStarted)
        {
            base.ActivateSpecialAction(view);
        }
    }

    public new void ForceStopSpecialAction()
    {
        if (isAIStarted)
        {
            base.ForceStopSpecialAction();
        }
    }

    /// <summary>
    /// Parameterless overload, subscribed to Health.Dead and called by OnDisable; it stops movement
    /// completely.
    /// </summary>
    protected virtual void StopAIRoutines()
    {
        StopAIRoutines(true);
    }

    protected virtual void StopAIRoutines(bool stop)
    {
        // Clearing the flag first makes Update and the wrappers ignore later calls;
        // StopAllCoroutines ends the mode coroutines, the health poll and any earlier
        // ForceForward.
        isAIStarted = false;
        StopAllCoroutines();

        if (stop)
        {
            movementDirection = Vector3.zero;
            ChangeMovement(GameCore.CurrentFlightMode, movementDirection, false);
        }
        else
        {
            // With stop false the aircraft keeps moving: ForceForward resends (0, 0, 1) every
            // frame while enabled, since Update no longer sends movement.
            movementDirection = new Vector3(0, 0, 1);
            StartCoroutine(ForceForward());
        }

        // Calls the base version directly because the hiding wrapper would skip it now that
        // isAIStarted is false.
        base.ForceStopSpecialAction();
    }

    protected IEnumerator ForceForward()
    {
        while (enabled)
        {
            ChangeMovement(GameCore.CurrentFlightMode, movementDirection, false);
            yield return null;
        }
    }

    /// <summary>
    /// Health stays cached, so on a later OnEnable GetHealth finds it at once and subscribes again.
    /// </summary>
    protected virtual void OnDisable()
    {
        StopAIRoutines();

        if (health != null)
        {
            health.Dead -= StopAIRoutines;
        }        
    }
}

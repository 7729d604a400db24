/*
 * Base for an aircraft's special ability. A charge fills over time, and a full charge lets the
 * input handler's activate event start the subclass's ActivateSpecial. Activation empties the
 * charge, marks the special active and, on first use, hooks the parent Health's Dead event so
 * death ends it. Deactivate stops every coroutine on this component, which ends subclass timers,
 * and OnDestroy deactivates and unhooks before the base cleanup.
 */
using UnityEngine;

public abstract class SpecialAction : AircraftPart
{
    protected float specialChargeValue = 0;
    /// <summary>
    /// Normalised charge from 0 to 1: with a maximum of 100, a stored 50 reads as 0.5.
    /// </summary>
    public float SpecialCharge => specialChargeValue / GameCore.SpecialActionChargeValueMax;

    protected ParticleSystem particles;

    protected Health health;
    protected bool isActive = false;

    protected override void Awake()
    {
        base.Awake();

        particles = GetComponentInChildren<ParticleSystem>();

        if(aircraft != null && aircraft.Data.SpecialAction.StartCharged)
        {
            specialChargeValue = GameCore.SpecialActionChargeValueMax;
        }
    }

    private void Update()
    {
        if(aircraft == null)
        {
            return;
        }

        // Charge grows by SpecialChargeRate per second and is clamped to the maximum; with a rate
        // of 20 and a maximum of 100, an empty charge is full after 5 seconds.
        specialChargeValue += aircraft.SpecialChargeRate * Time.deltaTime;
        if(specialChargeValue > GameCore.SpecialActionChargeValueMax)
        {
            specialChargeValue = GameCore.SpecialActionChargeValueMax;
        }

        // The ready particles play only when the clamped charge sits exactly at the maximum, and
        // only for an input handler that does not ignore charge.
        if(specialChargeValue == GameCore.SpecialActionChargeValueMax && particles != null && ! particles.isPlaying && (inputHandler != null && ! inputHandler.IgnoreSpecialActionCharge))
        {
            particles.Play();
        }
    }

    protected override void StartListeningToInputHandlerEvents()
    {
        if(inputHandler != null)
        {
            inputHandler.SpecialActionActivate += Activate;
            inputHandler.SpecialActionForceStop += Deactivate;
        }
    }

    protected override void StopListeningToInputHandlerEvents()
    {
        if(inputHandler != null)
        {
            inputHandler.SpecialActionActivate -= Activate;
            inputHandler.SpecialActionForceStop -= Deactivate;
        }
    }

    private void Activate(GameCore.View view)
    {
        // A full charge is required unless the input handler ignores charge; a Transitioning view or a
        // special already running also blocks activation.
        if((!inputHandler.IgnoreSpecialActionCharge && specialChargeValue < GameCore.SpecialActionChargeValueMax) || view == GameCore.View.Transitioning || isActive)
        {
            return;
        }

        // Health is looked up on the first successful activation, so the Dead subscription is
        // added once and later activations reuse it.
        if(health == null)
        {
            health = GetComponentInParent<Health>();
            if(health != null)
            {
                health.Dead += Deactivate;
            }
        }

        isActive = true;
        specialChargeValue = 0;

        // The ready particles are stopped only if their object is active and playing; Update
        // restarts them only once the charge is full again.
        if(particles != null && particles.gameObject.activeInHierarchy && particles.isPlaying)
        {
            particles.Stop();
        }

        ActivateSpecial(view);
    }

    protected abstract void ActivateSpecial(GameCore.View view);

    public virtual void Deactivate()
    {
        // Stopping all coroutines cancels any timer or spawn routine a subclass started, so
        // overrides call this before restoring their own state.
        StopAllCoroutines();
        isActive = false;
    }

    protected override void OnDestroy()
    {
        // An active special is ended before the Dead handler is removed, so subclass overrides
        // restore their state before destruction.
        if(isActive)
        {
            Deactivate();
        }

        if(health != null)
        {
            health.Dead -= Deactivate;
        }

        base.OnDestroy();
    }
}

/*
 * Runs a shield as a state machine. ActivateShield moves Deactive or Cooling to Activating, and
 * AnimateShield scales the target over ShieldAnimationTime and settles on Active. Update drains
 * charge while the shield is Active and lowers it once charge runs out or input stops renewing
 * shieldActiveUntil. Deactivating ends in Cooling, which ShieldCooldown later turns into Deactive,
 * or goes straight to Deactive. Passive shields keep the colliders enabled from Awake and are only
 * held at ShieldSize.
 */
using System.Collections;
using UnityEngine;

public class AircraftShield : AircraftPart
{
    /// <summary>
    /// Charge as a fraction of the maximum; for example, 30 of 100 gives 0.3.
    /// </summary>
    public float ShieldCharge
    {
        get { return shieldChargeValue / shieldValueMax; }
    }

    protected enum ShieldState { Deactive, Deactivating, Active, Activating, Cooling }

    protected float shieldChargeValue;
    protected float shieldValueMax = 1;
    /// <summary>
    /// Time until which the shield may stay Active. ActivateShield pushes it 0.1 s ahead on each
    /// input.
    /// </summary>
    protected float shieldActiveUntil;
    protected ShieldState shieldState;

    protected Vector3 deactiveShieldSize;
    protected Transform shieldAnimationTarget;
    protected Collider[] shieldColliders;

    protected override void Awake()
    {
        base.Awake();
        shieldColliders = GetComponentsInChildren<Collider>();
        shieldActiveUntil = Time.time;
        shieldState = ShieldState.Deactive;
        deactiveShieldSize = transform.localScale;
        shieldAnimationTarget = transform;

        EnableColliders(aircraft?.ShieldType == AircraftShieldData.ShieldTypes.Passive);

        // A ShieldHealth of 0, or no aircraft, falls back to GameCore.ShieldChargeValueMax. The
        // shield starts full.
        shieldValueMax = aircraft == null || aircraft.ShieldHealth == 0 ? GameCore.ShieldChargeValueMax : aircraft.ShieldHealth;
        shieldChargeValue = shieldValueMax;
    }

    protected void EnableColliders(bool enable)
    {
        if (shieldColliders == null)
        {
            return;
        }

        foreach(Collider col in shieldColliders)
        {
            col.enabled = enable;
        }
    }

    protected virtual void Update()
    {
        if (aircraft == null || aircraft.ShieldType == AircraftShieldData.ShieldTypes.Passive)
        {
            gameObject.transform.localScale = Vector3.one * (aircraft?.ShieldSize ?? 1);
            return;
        }

        // Charge refills only while the shield is Deactive. Cooling, Activating and Deactivating
        // neither drain nor refill it.
        if (shieldState == ShieldState.Active)
        {
            shieldChargeValue -= aircraft.ShieldConsumeRate * Time.deltaTime;
        }
        else if (shieldState == ShieldState.Deactive)
        {
            shieldChargeValue += aircraft.ShieldChargeRate * Time.deltaTime;
        }

        // An empty shield is forced down with a cooldown. AnimateShield sets Deactivating before
        // its first yield, so later frames no longer see Active and do not drain further.
        if(shieldChargeValue < 0)
        {
            shieldChargeValue = 0;
            DeactivateShield(true);
            return;
        }

        // With no fresh input for 0.1 s, the hold window lapses and the shield drops with a
        // cooldown.
        if (Time.time > shieldActiveUntil && shieldState == ShieldState.Active)
        {
            DeactivateShield(true);
            return;
        }

        if (shieldChargeValue > shieldValueMax)
        {
            shieldChargeValue = shieldValueMax;
        }
    }

    /// <summary>
    /// Any shield type may spawn the aircraft's shield effect on the body, with ShieldEffectChance
    /// as the probability. Only health-based shields lose charge from a hit, and Update checks that
    /// loss against zero.
    /// </summary>
    public void DamageShield(float damage)
    {
        if(aircraft.ShieldEffect != null && Random.Range(0f, 1f) <= aircraft.ShieldEffectChance)
        {
            aircraft.ShieldEffect.Instantiate(aircraft.GetComponentInChildren<AircraftBody>()?.gameObject, aircraft.ShieldLevel, aircraft.Faction);
        }

        if(aircraft.ShieldType != AircraftShieldData.ShieldTypes.HealthBased)
        {
            return;
        }

        shieldChargeValue -= damage;
    }

    protected override void StartListeningToInputHandlerEvents()
    {
        if (inputHandler != null)
        {
            inputHandler.ShieldActivate += ActivateShield;
        }
    }
    protected override void StopListeningToInputHandlerEvents()
    {
        if (inputHandler != null)
        {
            inputHandler.ShieldActivate -= ActivateShield;
        }
    }

    /// <summary>
    /// The hold window is renewed even while the part is inactive, but not while Deactivating. A
    /// new activation needs Deactive or Cooling and at least 10% of the maximum charge, unless the
    /// handler ignores charge. With a maximum of 100, a charge of 9 is refused and 10 is accepted.
    /// Activating from Cooling changes the state, which stops a running ShieldCooldown.
    /// </summary>
    protected virtual void ActivateShield()
    {
        if(aircraft.ShieldType == AircraftShieldData.ShieldTypes.Passive)
        {
            return;
        }

        if (shieldState != ShieldState.Deactivating)
        {
            shieldActiveUntil = Time.time + 0.1f;
        }

        if (isActiveAndEnabled == false )
        {
            return;
        }

        if (
            shieldState == ShieldState.Deactive
            || shieldState == ShieldState.Cooling)
        {
            if(inputHandler.IgnoreShieldCharge || shieldChargeValue >= shieldValueMax * .1f)
            {
                StartCoroutine(AnimateShield(false));
            }
        }
    }
    private void DeactivateShield(bool cooldown)
    {
        if (isActiveAndEnabled == false )
        {
            return;
        }

        StartCoroutine(AnimateShield(cooldown));
    }

    /// <summary>
    /// The direction comes from the state on entry. From Deactive or Cooling, the target grows to
    /// ShieldSize with colliders on; from Active, it shrinks to the saved resting size. The lerp
    /// starts from the current scale, so an animation that was interrupted continues from wherever
    /// it stopped.
    /// </summary>
    protected virtual IEnumerator AnimateShield(bool cooldown)
    {
        if (shieldAnimationTarget == null)
        {
            yield break;   
        }

        Vector3 currentScale = shieldAnimationTarget.localScale;
        Vector3 targetSize = deactiveShieldSize;
        float t = 0;

        if (shieldState == ShieldState.Deactive
            || shieldState == ShieldState.Cooling)
        {
            targetSize = Vector3.one * aircraft.ShieldSize;
            shieldState = ShieldState.Activating;
            EnableColliders(true);
        }
        else if (shieldState == ShieldState.Active)
        {
            targetSize = deactiveShieldSize;
            shieldState = ShieldState.Deactivating;
        }

        do
        {
            t += Time.deltaTime;
            shieldAnimationTarget.localScale = Vector3.Lerp(currentScale, targetSize, t / GameCore.ShieldAnimationTime);
            yield return null;
        }
        while(t < GameCore.ShieldAnimationTime);

        // On finishing, Deactivating becomes Cooling through ShieldCooldown, or Deactive directly,
        // and the aircraft's shielding flag follows the new state.
        if(shieldState == ShieldState.Deactivating)
        {
            if (cooldown)
            {
                StartCoroutine(ShieldCooldown());
            }
            else
            {
                shieldState = ShieldState.Deactive;
            }
            aircraft.IsShielding = false;
            EnableColliders(false);
        }
        else if(shieldState == ShieldState.Activating)
        {
            shieldState = ShieldState.Active;
            aircraft.IsShielding = true;
        }
    }

    /// <summary>
    /// Counts ShieldCooldown seconds and exits early once something else changes the state, so a
    /// reactivation is not overwritten back to Deactive.
    /// </summary>
    protected IEnumerator ShieldCooldown()
    {
        shieldState = ShieldState.Cooling;
        float t = 0;
        while(t < aircraft.ShieldCooldown)
        {
            if (shieldState != ShieldState.Cooling)
            {
                yield break;
            }
            t += Time.deltaTime;
            yield return null;
        }

        if (shieldState == ShieldState.Cooling)
        {
            shieldState = ShieldState.Deactive;
        }
    }

    /// <summary>
    /// A stopped animation would leave the state and scale halfway, so both are reset to their
    /// resting values here.
    /// </summary>
    protected virtual void OnDisable()
    {
        StopAllCoroutines();
        shieldState = ShieldState.Deactive;
        shieldAnimationTarget.localScale = deactiveShieldSize;
        if (aircraft != null)
        {
            aircraft.IsShielding = false;
        }
    }
}

/*
 * Adds a level-dependent set of offsets to the parent Aircraft for a while and subtracts them
 * again. ExecuteEffect adds every value with +=, counts frame time up to Duration, lets its
 * particles wind down and disables itself. BaseEffect.OnDisable then calls RevertEffect, which
 * subtracts the same getters, and destroys the object. Restart reverts the current offsets,
 * changes Level and activates again, so at any moment only one level's values are on the aircraft.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.VisualScripting;
using UnityEngine;

public class ModifierEffect : BaseEffect
{
    /// <summary>
    /// Must be assigned before Activate: ExecuteEffect reads Data.Particles directly, even though
    /// the getters accept a null Data.
    /// </summary>
    [HideInInspector] public ModifierEffectData Data;

    /// <summary>
    /// Found once in Awake among this object and its parents; null makes the effect end without
    /// applying or reverting anything.
    /// </summary>
    private Aircraft aircraft;

    /// <summary>
    /// Seconds elapsed in the current run, advanced by frame time and zeroed at the start of each
    /// run.
    /// </summary>
    private float time = 0;
    /// <summary>
    /// Every getter reads the current Level, so revert subtracts the values for the level at that
    /// moment; Restart reverts before it changes Level.
    /// </summary>
    public float Duration => Data?.Duration(Level) ?? GameCore.MinModifierEffectDuration;
    /// <summary>
    /// Level offsets are ints summed into the aircraft's own integer modifiers, so an effect giving
    /// +1 and another giving +2 raise that level modifier by 3.
    /// </summary>
    public int BodyLevelModifier => Data?.BodyLevelModifier(Level) ?? GameCore.MinModifierEffectLevelModifier;
    public int WingsLevelModifier => Data?.WingsLevelModifier(Level) ?? GameCore.MinModifierEffectLevelModifier;
    public int PrimaryWeaponLevelModifier => Data?.PrimaryWeaponLevelModifier(Level) ?? GameCore.MinModifierEffectLevelModifier;
    public int SecondaryWeaponLevelModifier => Data?.SecondaryWeaponLevelModifier(Level) ?? GameCore.MinModifierEffectLevelModifier;
    public int ShieldLevelModifier => Data?.ShieldLevelModifier(Level) ?? GameCore.MinModifierEffectLevelModifier;
    public int SpecialActionLevelModifier => Data?.SpecialActionLevelModifier(Level) ?? GameCore.MinModifierEffectLevelModifier;
    /// <summary>
    /// Multipliers are also added, not multiplied: two effects contributing 0.2 each raise the
    /// aircraft value by 0.4, and either can be taken back alone by subtracting its own 0.2.
    /// </summary>
    public float DamageReductionMultiplier => Data?.DamageReductionMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float MovementSpeedMultiplier => Data?.MovementSpeedMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float EvasionInvincibilityTimeMultiplier => Data?.EvasionInvincibilityTimeMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float EvasionCooldownMultiplier => Data?.EvasionCooldownMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float EvasionSpeedMultiplierMultiplier => Data?.EvasionSpeedMultiplierMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float ShieldSizeMultiplier => Data?.ShieldSizeMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float ShieldChargeRateMultiplier => Data?.ShieldChargeRateMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float ShieldConsumeRateMultiplier => Data?.ShieldConsumeRateMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float ShieldCooldownMultiplier => Data?.ShieldCooldownMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float ShieldSpeedMultiplierMultiplier => Data?.ShieldSpeedMultiplierMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float WeaponsBulletsMultiplier => Data?.WeaponsBulletsMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float WeaponsCooldownMultiplier => Data?.WeaponsCooldownMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float WeaponsThresholdMultiplier => Data?.WeaponsThresholdMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float ProjectilesDamageMultiplier => Data?.ProjectilesDamageMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float ProjectilesScaleMultiplier => Data?.ProjectilesScaleMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float ProjectilesSpeedMultiplier => Data?.ProjectilesSpeedMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float ProjectilesDurationMultiplier => Data?.ProjectilesDurationMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float ProjectilesRangeMultiplier => Data?.ProjectilesRangeMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float ProjectilesExplosionScaleMultiplier => Data?.ProjectilesExplosionScaleMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float ProjectilesExplosionTimeMultiplier => Data?.ProjectilesExplosionTimeMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float ProjectilesFindRangeMultiplier => Data?.ProjectilesFindRangeMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float ProjectilesRotationSpeedMultiplier => Data?.ProjectilesRotationSpeedMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float ProjectilesSelfEffectChanceMultiplier => Data?.ProjectilesSelfEffectChanceMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float ProjectilesTargetEffectChanceMultiplier => Data?.ProjectilesTargetEffectChanceMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;
    public float SpecialChargeRateMultiplier => Data?.SpecialChargeRateMultiplier(Level) ?? GameCore.MinModifierEffectMultiplier;

    /// <summary>
    /// Cached here because ExecuteEffect and RevertEffect both depend on it.
    /// </summary>
    private void Awake()
    {
        aircraft = GetComponentInParent<Aircraft>();
    }

    /// <summary>
    /// Everything up to the first yield runs inside StartCoroutine, so the offsets are already on
    /// the aircraft when Activate returns.
    /// </summary>
    protected override IEnumerator ExecuteEffect()
    {
        ParticleSystem particles = null;

        // Ending here leaves the aircraft untouched, and RevertEffect's own null check keeps the
        // later subtraction from running either.
        if (aircraft == null)
        {
            enabled = false;
            yield break;
        }

        //Instantiating Particles (if any)
        if (Data.Particles != null)
            particles = Instantiate(Data.Particles, transform).GetComponent<ParticleSystem>();

        //Aplying all modifications
        aircraft.BodyLevelModifier += BodyLevelModifier;
        aircraft.WingsLevelModifier += WingsLevelModifier;
        aircraft.PrimaryWeaponLevelModifier += PrimaryWeaponLevelModifier;
        aircraft.SecondaryWeaponLevelModifier += SecondaryWeaponLevelModifier;
        aircraft.ShieldLevelModifier += ShieldLevelModifier;
        aircraft.SpecialActionLevelModifier += SpecialActionLevelModifier;

        // The DamageReductionMultiplier getter goes into the aircraft's DamageReductionModifier;
        // RevertEffect pairs them the same way, so the two stay matched.
        aircraft.DamageReductionModifier += DamageReductionMultiplier;
        aircraft.MovementSpeedMultiplier += MovementSpeedMultiplier;
        aircraft.EvasionInvincibilityTimeMultiplier += EvasionInvincibilityTimeMultiplier;
        aircraft.EvasionCooldownMultiplier += EvasionCooldownMultiplier;
        aircraft.EvasionSpeedMultiplierMultiplier += EvasionSpeedMultiplierMultiplier;
        aircraft.ShieldSizeMultiplier += ShieldSizeMultiplier;
        aircraft.ShieldChargeRateMultiplier += ShieldChargeRateMultiplier;
        aircraft.ShieldConsumeRateMultiplier += ShieldConsumeRateMultiplier;
        aircraft.ShieldCooldownMultiplier += ShieldCooldownMultiplier;
        aircraft.ShieldSpeedMultiplierMultiplier += ShieldSpeedMultiplierMultiplier;
        aircraft.WeaponsBulletsMultiplier += WeaponsBulletsMultiplier;
        aircraft.WeaponsCooldownMultiplier += WeaponsCooldownMultiplier;
        aircraft.WeaponsThresholdMultiplier += WeaponsThresholdMultiplier;

        // Projectile multipliers are summed into aircraft.ProjectilesModifiers field by field,
        // matching the subtractions in RevertEffect one for one.
        aircraft.ProjectilesModifiers.damageMultiplier += ProjectilesDamageMultiplier;
        aircraft.ProjectilesModifiers.scaleMultiplier += ProjectilesScaleMultiplier;
        aircraft.ProjectilesModifiers.speedMultiplier += ProjectilesSpeedMultiplier;
        aircraft.ProjectilesModifiers.durationMultiplier += ProjectilesDurationMultiplier;
        aircraft.ProjectilesModifiers.rangeMultiplier += ProjectilesRangeMultiplier;
        aircraft.ProjectilesModifiers.explosionScaleMultiplier += ProjectilesExplosionScaleMultiplier;
        aircraft.ProjectilesModifiers.explosionTimeMultiplier += ProjectilesExplosionTimeMultiplier;
        aircraft.ProjectilesModifiers.findRangeMultiplier += ProjectilesFindRangeMultiplier;
        aircraft.ProjectilesModifiers.rotationSpeedMultiplier += ProjectilesRotationSpeedMultiplier;
        aircraft.ProjectilesModifiers.selfEffectChanceMultiplier += ProjectilesSelfEffectChanceMultiplier;
        aircraft.ProjectilesModifiers.targetEffectChanceMultiplier += ProjectilesTargetEffectChanceMultiplier;

        aircraft.SpecialChargeRateMultiplier += SpecialChargeRateMultiplier;

        // Zeroed here as well as in Restart, so each run measures from zero.
        time = 0f;

        //Wait for duration
        while (time < Duration && isActiveAndEnabled)
        {
            // Duration is re-read each frame; at 60 frames per second a Duration of 2 takes about
            // 120 frames. The loop ends early once the component is disabled or inactive.
            time += Time.deltaTime;
            yield return null;
        }

        //Destroying particles once finished
        if (particles != null)
        {
            // Stopping emission lets live particles finish; the loop then waits until the system
            // no longer reports playing before the component disables itself.
            particles.Stop();
            while (particles.isPlaying)
            {
                yield return null;
            }
        }
        enabled = false;
    }

    /// <summary>
    /// Called by BaseEffect.OnDisable and by Restart; it subtracts exactly what ExecuteEffect added
    /// as long as Level and Data are unchanged since then.
    /// </summary>
    protected override void RevertEffect()
    {
        if (aircraft == null)
            return;

        aircraft.BodyLevelModifier -= BodyLevelModifier;
        aircraft.WingsLevelModifier -= WingsLevelModifier;
        aircraft.PrimaryWeaponLevelModifier -= PrimaryWeaponLevelModifier;
        aircraft.SecondaryWeaponLevelModifier -= SecondaryWeaponLevelModifier;
        aircraft.ShieldLevelModifier -= ShieldLevelModifier;
        aircraft.SpecialActionLevelModifier -= SpecialActionLevelModifier;

        // Same pairing as in ExecuteEffect: the DamageReductionMultiplier getter is taken off
        // DamageReductionModifier.
        aircraft.DamageReductionModifier -= DamageReductionMultiplier;
        aircraft.MovementSpeedMultiplier -= MovementSpeedMultiplier;
        aircraft.EvasionInvincibilityTimeMultiplier -= EvasionInvincibilityTimeMultiplier;
        aircraft.EvasionCooldownMultiplier -= EvasionCooldownMultiplier;
        aircraft.EvasionSpeedMultiplierMultiplier -= EvasionSpeedMultiplierMultiplier;
        aircraft.ShieldSizeMultiplier -= ShieldSizeMultiplier;
        aircraft.ShieldChargeRateMultiplier -= ShieldChargeRateMultiplier;
        aircraft.ShieldConsumeRateMultiplier -= ShieldConsumeRateMultiplier;
        aircraft.ShieldCooldownMultiplier -= ShieldCooldownMultiplier;
        aircraft.ShieldSpeedMultiplierMultiplier -= ShieldSpeedMultiplierMultiplier;
        aircraft.WeaponsBulletsMultiplier -= WeaponsBulletsMultiplier;
        aircraft.WeaponsCooldownMultiplier -= WeaponsCooldownMultiplier;
        aircraft.WeaponsThresholdMultiplier -= WeaponsThresholdMultiplier;

        aircraft.ProjectilesModifiers.damageMultiplier -= ProjectilesDamageMultiplier;
        aircraft.ProjectilesModifiers.scaleMultiplier -= ProjectilesScaleMultiplier;
        aircraft.ProjectilesModifiers.speedMultiplier -= ProjectilesSpeedMultiplier;
        aircraft.ProjectilesModifiers.durationMultiplier -= ProjectilesDurationMultiplier;
        aircraft.ProjectilesModifiers.rangeMultiplier -= ProjectilesRangeMultiplier;
        aircraft.ProjectilesModifiers.explosionScaleMultiplier -= ProjectilesExplosionScaleMultiplier;
        aircraft.ProjectilesModifiers.explosionTimeMultiplier -= ProjectilesExplosionTimeMultiplier;
        aircraft.ProjectilesModifiers.findRangeMultiplier -= ProjectilesFindRangeMultiplier;
        aircraft.ProjectilesModifiers.rotationSpeedMultiplier -= ProjectilesRotationSpeedMultiplier;
        aircraft.ProjectilesModifiers.selfEffectChanceMultiplier -= ProjectilesSelfEffectChanceMultiplier;
        aircraft.ProjectilesModifiers.targetEffectChanceMultiplier -= ProjectilesTargetEffectChanceMultiplier;

        aircraft.SpecialChargeRateMultiplier -= SpecialChargeRateMultiplier;
    }

    /// <summary>
    /// Restarts a running effect at a new level: the stat offsets already added are taken back and
    /// those of the new level applied, with the timer from zero.
    /// </summary>
    public void Restart(int level)
    {
        // An effect that was never activated is left as it is, its Level included.
        if (effectCoroutine != null)
        {
            // Stops the old run so only the new coroutine counts time and disables the component.
            StopAllCoroutines();
            // Reverted before Level changes, so the subtraction uses the old level's values; an
            // old +1 is removed before a new +2 is added, leaving +2, not +3.
            RevertEffect();
            time = 0f;
            Level = level;
            // Re-applies the offsets at the new level, zeroes time again and spawns a fresh
            // particle instance.
            Activate();
        }
    }
}

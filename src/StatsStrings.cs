/*
 * Asset collecting the localized labels for aircraft part stats and stage rewards, so every label
 * is read from one asset. The fields are grouped by topic: general words, part slot names, general
 * stats, evasion, shield, weapon, projectile, summary ratings, special action stats and rewards.
 */
using UnityEngine;
using UnityEngine.Localization;

[CreateAssetMenu(menuName = "ScriptableObjects/StatsStrings")]
public class StatsStrings : ScriptableObject
{
    #region Serialized Fields

    public LocalizedString Empty;
    public LocalizedString Coin;

    /// <summary>
    /// One label for each of the six part slots that AircraftSaveData stores.
    /// </summary>
    public LocalizedString Body;
    public LocalizedString Wings;
    public LocalizedString PrimaryWeapon;
    public LocalizedString SecondaryWeapon;
    public LocalizedString Shield;
    public LocalizedString SpecialAction;

    public LocalizedString StatLevel;
    public LocalizedString StatSelfEffect;
    public LocalizedString StatTargetEffect;
    public LocalizedString StatSelfEffectChance;
    public LocalizedString StatTargetEffectChance;
    public LocalizedString StatTotalHealth;
    public LocalizedString StatDamageReduction;
    public LocalizedString StatPrimaryWeaponAmount;
    public LocalizedString StatSecondaryWeaponAmount;
    public LocalizedString StatResistance;
    public LocalizedString StatArmament;
    public LocalizedString StatMovementSpeed;

    /// <summary>
    /// Labels for evasion stats.
    /// </summary>
    public LocalizedString StatEvasionCooldown;
    public LocalizedString StatEvasionInvincibility;
    public LocalizedString StatEvasionSpeedMultiplier;
    public LocalizedString StatEvasion;

    /// <summary>
    /// Labels for shield stats.
    /// </summary>
    public LocalizedString StatShieldSize;
    public LocalizedString StatShieldChargeRate;
    public LocalizedString StatShieldConsumeRate;
    public LocalizedString StatShieldCooldown;
    public LocalizedString StatShieldSpeedMultiplier;
    public LocalizedString StatProtection;
    public LocalizedString StatEfficiency;

    /// <summary>
    /// Labels for weapon firing stats.
    /// </summary>
    public LocalizedString StatWeaponFireCooldown;
    public LocalizedString StatWeaponBullets;
    public LocalizedString StatWeaponReloadTime;
    public LocalizedString StatWeaponThreshold;

    /// <summary>
    /// Labels for projectile stats.
    /// </summary>
    public LocalizedString StatProjectileDamage;
    public LocalizedString StatProjectileDamageInterval;
    public LocalizedString StatProjectileScaleMultiplier;
    public LocalizedString StatProjectileSpeed;
    public LocalizedString StatProjectileDuration;
    public LocalizedString StatProjectileMaxLength;
    public LocalizedString StatProjectileRange;
    public LocalizedString StatProjectileExplosionTime;
    public LocalizedString StatProjectileExplosionScaleMultiplier;
    public LocalizedString StatProjectileFindRange;
    public LocalizedString StatProjectileRotationSpeed;

    public LocalizedString StatFirePower;
    public LocalizedString StatReach;
    public LocalizedString StatExtras;

    /// <summary>
    /// Labels for special action stats.
    /// </summary>
    public LocalizedString StatSpecialChargeRate;
    public LocalizedString StatFireFrenzyProjectileAmount;
    public LocalizedString StatFireFrenzyFireCooldown;
    public LocalizedString StatFireFrenzyAreaOfEffect;
    public LocalizedString StatInvincibilityDuration;
    public LocalizedString StatInvincibilityHealValue;
    public LocalizedString StatSummonDuration;
    public LocalizedString StatSummonLevel;
    public LocalizedString StatPowerUpDuration;

    /// <summary>
    /// Labels for the Stage, Score and AircraftSlot rewards that a StageReward can grant.
    /// </summary>
    public LocalizedString RewardStage;
    public LocalizedString RewardScore;
    public LocalizedString RewardSlot;

    #endregion
}

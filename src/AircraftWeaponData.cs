using UnityEngine;
using Sirenix.OdinInspector;
using System;
using UnityEngine.Localization;
using UnityEngine.UIElements;
using TMPro;

[CreateAssetMenu(menuName = "ScriptableObjects/Aircrafts/WeaponData")]
public class AircraftWeaponData : AircraftPartData
{
    #region Definitions
    // Weapon slots
    public enum WeaponSlot
    {
        Primary,
        Secondary
    }
    #endregion

    #region Fields
    // Equipment data fields
    [SerializeField, EnumToggleButtons, BoxGroup("Parameters")]
    WeaponSlot slot;
    [SerializeField, ShowIf("@1 != 0"), BoxGroup("Parameters")]
    int poolFillSize;
    [SerializeField, ShowIf("@1 != 0"), BoxGroup("Parameters")]
    bool isThresholdfixed;
    [SerializeField, ShowIf("@1 != 0"), BoxGroup("Parameters")]
    bool mustReload; // Weapon does not work for UI logic management
    [SerializeField, ShowIf("@1 != 0"), BoxGroup("Parameters")]
    bool faceNearestEnemy; // Weapon does not work for LookAt logic management
    [SerializeField, ShowIf("@1 != 0"), BoxGroup("Parameters")]
    bool isMelee; // Weapon does not work for On Hit Collision logic management
    [SerializeField, ShowIf("@1 != 0"), HideInInspector, BoxGroup("Parameters")]
    ProjectileData projectile; // Projectile parameters
    [SerializeField, HorizontalGroup()]
    FloatParameter cooldown;
    [SerializeField, HorizontalGroup()]
    FloatParameter threshold;
    [SerializeField, HorizontalGroup()]
    FloatParameter offset;
    [SerializeField, HorizontalGroup()]
    IntParameter bullets;
    [SerializeField, ShowIf("@1 != 0"), HorizontalGroup()]
    FloatParameter reloadExtraTime;

    // Parameters for display
    public static EquipFloatParameter CooldownPar;
    public static EquipFloatParameter ThresholdPar;
    public static EquipFloatParameter ReloadExtraTimePar;
    public static EquipFloatParameter PowerPar;
    public static EquipFloatParameter ReachPar;
    public static EquipFloatParameter ExtrasPar;
    #endregion

    #region Properties
    public WeaponSlot Slot { get { return slot; } private set { slot = value; } }
    public int PoolFillSize { get { return poolFillSize; } private set { poolFillSize = value; } }
    public bool IsThresholdFixed { get { return isThresholdfixed; } private set { isThresholdfixed = value; } }
    public bool MustReload { get { return mustReload; } private set { mustReload = value; } }
    public bool FaceNearestEnemy { get { return faceNearestEnemy;  } private set { faceNearestEnemy = value; } }
    public bool IsMelee { get { return isMelee; } private set { isMelee = value; } }

    public ProjectileData Projectile
    {
        get { return projectile; }
        set { SetProjectile(value); }
    }
    #endregion

    #region Privates
    // Accepts the model only if it has a Weapon component
    protected override void SetGameObject(GameObject newGameObject)
    {
        if (newGameObject == gameObject)
            return;

        bool isCorrectType = (newGameObject == null) || newGameObject.GetComponent<Weapon>();
        if (isCorrectType)
            gameObject = newGameObject;
    }

    protected virtual void SetProjectile(ProjectileData newProjectile)
    {
        // Check if it's not already assigned
        if (newProjectile == projectile)
            return;

        // Null assignation is allowed (no projectile assigned) 
        // or checking if the projectile has the right family (or it's free)
        if (newProjectile == null || IsFamilyCompatible(newProjectile.Family))
            projectile = newProjectile;
    }
    #endregion

    #region ParameterFunctions
    // Helper functions for min and max values
    public float Cooldown(int level) { return Mathf.Clamp(cooldown.ValueAtLevel(level), GameCore.MinWeaponCooldown, GameCore.MaxWeaponCooldown); } // 0.05=Min (20FPS), 3=Max
    public float Threshold(int level) { return Mathf.Clamp(threshold.ValueAtLevel(level), GameCore.MinWeaponThreshold, GameCore.MaxWeaponThreshold); } // 0=Min, 180=Max
    public float Offset(int level) { return Mathf.Clamp(offset.ValueAtLevel(level), GameCore.MinWeaponOffset, GameCore.MaxWeaponOffset); } // 0=Min, 3=Max
    /// <summary>
    /// At least 1 bullet, so Power never divides by zero.
    /// </summary>
    public int Bullets(int level) { return Mathf.Clamp(bullets.ValueAtLevel(level), GameCore.MinWeaponBullets, GameCore.MaxWeaponBullets); } // 1=Min, 100=Max
    public float ReloadExtraTime(int level) { return Mathf.Clamp(reloadExtraTime.ValueAtLevel(level), GameCore.MinWeaponReloadTime, GameCore.MaxWeaponReloadTime); }// 0=Min, 3=Max

    // Power is a function of
    // 1) Dmg (=Attack Speed x Dmg)
    public float Power(int level)
    {
        // Damage per second: reload time is spread over the magazine. For example damage 10,
        // cooldown 0.2, reload 1 and 5 bullets give 10 / (0.2 + 0.2) = 25.
        return ((Projectile?.Damage(level) ?? 0f) * (1f/(Cooldown(level) + (ReloadExtraTime(level) / Bullets(level)))));
    }

    // Reach is a function of:
    // 1) Speed (0unit/s = 0) +[0-1]
    // 2) Duration (0s = 0) +[0-1]
    // 3) Range (0unit(enemy -range angle- + size w/o limits+enemy size when passing by!) = 0) +[0-1]
    public float Reach(int level)
    {
        float fromSpeed = (Projectile?.Speed(level) ?? 0) * 0.1f; // unit/s to m/s, divided by 10
        float fromDuration = Projectile?.Duration(level) ?? 0;
        float fromRange = (Projectile?.Range(level) ?? 0) * 0.05f; // unit to m, divided by 20

        // A projectile with a duration uses speed × duration, or the duration alone when it does
        // not move; only without a duration is range used.
        if (fromDuration != 0)
        {
            if (fromSpeed == 0)
                return fromDuration;

            return fromSpeed * fromDuration; // Either speed or duration has reach their max value, so we have a 0-2 max value
        }

        return fromSpeed * fromRange; // Both speed and range will be 0-1, so we have a 0-2 max value
    }

    // Extras is a function of boolean variables and other values that are scalable from 0 to 1.
    // Boolean values have a weight of 1 since they are not contributing much to the battle.
    // This function is bound to 0-6
    public float Extras(int level)
    {
        // Parameters that are scaleable only and work properly
        float fromExplosionTime = ((Projectile?.ExplosionTime(level) ?? 0) - GameCore.MinProjectileExplosionTime) / GameCore.MaxProjectileExplosionTime; // This multiplies the explosion scale (max = 3)
        float fromExplosionScale = ((Projectile?.ExplosionScale(level) ?? 0) - GameCore.MinProjectileExplosionScale) / GameCore.MaxProjectileExplosionScale; // max = 10
        float fromFindRange = ((Projectile?.FindRange(level) ?? 0) - GameCore.MinProjectileFindRange) / GameCore.MaxProjectileFindRange; // m to unit (max = 50)
        float fromRotation = ((Projectile?.RotationSpeed(level) ?? 0) - GameCore.MinProjectileRotationSpeed) / GameCore.MaxProjectileRotationSpeed; // degress per second  (max = 30)
        float fromSelfEffect = ((Projectile?.SelfEffectChance(level) ?? 0) - GameCore.MinEffectChance) / GameCore.MaxEffectChance; // probability (max =1)
        float fromTargetEffect = ((Projectile?.TargetEffectChance(level) ?? 0) - GameCore.MinEffectChance) / GameCore.MaxEffectChance; // Probability (max = 1)

        // Booleans converted to int, will cap the stat at 6 for the formula
        int boolParameters = (Projectile?.IgnoreResistance ?? false ? 1 : 0) + (Projectile?.Piercing ?? false ? 1 : 0);

        // Return the extra finally
        return fromExplosionTime * fromExplosionScale + fromFindRange * fromRotation + fromSelfEffect + fromTargetEffect + boolParameters;
    }

    // Get these numbers to visualize properly the parameters!
    public int NumExtras(int level)
    {
        // Explosion
        bool explosionX = ((Projectile?.ExplosionTime(level) ?? 0) != 0);
        bool explosionS = ((Projectile?.ExplosionScale(level) ?? 0) != 0);

        // Guided
        bool findR = ((Projectile?.FindRange(level) ?? 0) != 0);
        bool rotationS = ((Projectile?.RotationSpeed(level) ?? 0) != 0);

        // Effects
        bool selfE = (Projectile?.SelfEffect != null);
        bool targetE = (Projectile?.TargetEffect != null);

        // Boolean parameters
        bool resistB = (Projectile?.IgnoreResistance ?? false);
        bool pierceB = (Projectile?.Piercing ?? false);

        // Add
        return Convert.ToInt32(explosionS || explosionX) + Convert.ToInt32(findR || rotationS) + Convert.ToInt32(selfE) + Convert.ToInt32(targetE) + Convert.ToInt32(resistB) + Convert.ToInt32(pierceB);
    }

    #endregion

    /// <summary>
    /// Must run after GameCore.StatsDictionary is set up, and before anything reads these static
    /// display parameters, which stay null until then.
    /// </summary>
    public static void InitializeParameters()
    {
        // The ranges here match the clamps in Cooldown, Threshold and ReloadExtraTime, so the
        // displayed bars fit their values.
        CooldownPar = new EquipFloatParameter(GameCore.StatsDictionary.StatWeaponFireCooldown, true, true, GameCore.MinWeaponCooldown, GameCore.MaxWeaponCooldown, 2, "s");
        ThresholdPar = new EquipFloatParameter(GameCore.StatsDictionary.StatWeaponThreshold, true, true, GameCore.MinWeaponThreshold, GameCore.MaxWeaponThreshold, 2, "");
        ReloadExtraTimePar = new EquipFloatParameter(GameCore.StatsDictionary.StatWeaponReloadTime, true, true, GameCore.MinWeaponReloadTime, GameCore.MaxWeaponReloadTime, 2, "s");
        PowerPar = new EquipFloatParameter(GameCore.StatsDictionary.StatFirePower, false, false, GameCore.MinPower, GameCore.MaxPower, 0, "");
        ReachPar = new EquipFloatParameter(GameCore.StatsDictionary.StatReach, false, false, GameCore.MinReach, GameCore.MaxReach, 0, "");
        ExtrasPar = new EquipFloatParameter(GameCore.StatsDictionary.StatExtras, false, false, GameCore.MinExtras, GameCore.MaxExtras, 0, "");
    }
}

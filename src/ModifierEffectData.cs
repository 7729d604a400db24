/*
 * Level-scaled modifier effect asset. It stores one per-level parameter for each stat it can
 * change, and through Instantiate it attaches or refreshes a ModifierEffect component that carries
 * this data and a level. Each public accessor reads its parameter at the given level and clamps it
 * to GameCore bounds: duration to the duration range, integer level modifiers to the
 * level-modifier range and float multipliers to the multiplier range. Out-of-range asset values
 * are therefore pulled back to those limits. Instantiate returns an effect only when it creates
 * one; a missing root, a refresh of a matching active effect or a blocking opposite-element effect
 * all give null.
 */
using UnityEngine;

/// <summary>
/// 保存修正效果数据的类。
/// </summary>
[CreateAssetMenu(menuName = "ScriptableObjects/Effects/ModifierEffectData")]
public class ModifierEffectData : BaseEffectData
{
    // 宣告變數！
    [SerializeField] private FloatParameter duration;

    /// <summary>
    /// Integer level offsets for the body and wings, read through the matching accessors with the
    /// level-modifier clamp.
    /// </summary>
    [SerializeField] private IntParameter bodyLevelModifier;
    [SerializeField] private IntParameter wingsLevelModifier;

    /// <summary>
    /// Level offsets for the primary and secondary weapons, clamped the same way.
    /// </summary>
    [SerializeField] private IntParameter primaryWeaponLevelModifier;
    [SerializeField] private IntParameter secondaryWeaponLevelModifier;

    [SerializeField] private IntParameter shieldLevelModifier;

    [SerializeField] private IntParameter specialActionLevelModifier;

    // 玩家的可变参数
    [SerializeField] private FloatParameter damageReductionMultiplier;

    /// <summary>
    /// The float multipliers are stored raw; only their accessors apply GameCore's multiplier
    /// clamp.
    /// </summary>
    [SerializeField] private FloatParameter movementSpeedMultiplier;

    [SerializeField] private FloatParameter evasionInvincibilityTimeMultiplier;
    [SerializeField] private FloatParameter evasionCooldownMultiplier;
    [SerializeField] private FloatParameter evasionSpeedMultiplierMultiplier;

    /// <summary>
    /// Shield multipliers, each read per level and clamped like every other float multiplier.
    /// </summary>
    [SerializeField] private FloatParameter shieldSizeMultiplier;
    [SerializeField] private FloatParameter shieldChargeRateMultiplier;
    [SerializeField] private FloatParameter shieldConsumeRateMultiplier;
    [SerializeField] private FloatParameter shieldCooldownMultiplier;
    [SerializeField] private FloatParameter shieldSpeedMultiplierMultiplier;

    [SerializeField] private FloatParameter weaponsBulletsMultiplier;
    [SerializeField] private FloatParameter weaponsCooldownMultiplier;
    [SerializeField] private FloatParameter weaponsThresholdMultiplier;

    // 子弹或弹道的可变参数
    [SerializeField] private FloatParameter projectilesDamageMultiplier;
    [SerializeField] private FloatParameter projectilesScaleMultiplier;
    [SerializeField] private FloatParameter projectilesSpeedMultiplier;
    [SerializeField] private FloatParameter projectilesDurationMultiplier;
    [SerializeField] private FloatParameter projectilesRangeMultiplier;
    [SerializeField] private FloatParameter projectilesExplosionScaleMultiplier;
    [SerializeField] private FloatParameter projectilesExplosionTimeMultiplier;
    [SerializeField] private FloatParameter projectilesFindRangeMultiplier;
    [SerializeField] private FloatParameter projectilesRotationSpeedMultiplier;
    [SerializeField] private FloatParameter projectilesSelfEffectChanceMultiplier;
    [SerializeField] private FloatParameter projectilesTargetEffectChanceMultiplier;

    // 标记行动的可变参数
    [SerializeField] private FloatParameter specialChargeRateMultiplier;

    /// <summary>
    /// 实例化一个 BaseEffect，有些原件会实例化他本身当成效果而略过这个 metot，所以乾脆让他自己管自己就好。
    /// </summary>
    /// <param name="root">生成于的 GameObject，效果会放在这个物件底下。</param>
    /// <param name="level">这个效果的等级。</param>
    /// <param name="faction">此效果影响例子的阵营。通常与他生成者的阵营一致。</param>
    public override BaseEffect Instantiate(GameObject root, int level, GameCore.Faction faction)
    {
        // Declared up front because SameEffectActive fills it through its out parameter.
        ModifierEffect effect = null;

        // Without a root there is nothing to parent the effect to, so the call logs and returns
        // null.
        if (root == null)
        {
            Debug.Log("No root defined!");
            return null;
        }

        // When SameEffectActive reports a matching ModifierEffect for root, that effect is
        // restarted at the new level instead of a second one being created. Null comes back
        // because nothing new was made, so applying the effect twice leaves one effect running at
        // the latest level.
        if (SameEffectActive<ModifierEffect>(root, out effect))
        {
            effect.Restart(level);
            return null;
        }
        
        // When OppositeElementEffectsActive reports true, nothing is created or restarted and null
        // is returned.
        if (OppositeElementEffectsActive(root))
        {
            return null;
        }

        // The container takes this asset's name, so each applied effect shows up under root as a
        // child named after its data asset.
        GameObject effectContainer = new GameObject(name);
        // Passing false keeps the new object's zero local position, so the container sits at
        // root's origin rather than at the world origin.
        effectContainer.transform.SetParent(root.transform, false);
        effect = effectContainer.AddComponent<ModifierEffect>();
        // Data and Level are set before Activate, so the component is fully configured when it
        // starts.
        effect.Data = this;
        effect.Level = level;
        effect.Activate();
        // Only this path hands a live effect back to the caller.
        return effect;
    }

    /// <summary>
    /// Duration at a level, clamped between GameCore's minimum and maximum modifier durations; for
    /// example, a level value above the maximum returns the maximum itself.
    /// </summary>
    public float Duration(int level)
    {
        return Mathf.Clamp(duration.ValueAtLevel(level), GameCore.MinModifierEffectDuration, GameCore.MaxModifierEffectDuration);
    }

    /// <summary>
    /// Level modifiers use the integer Clamp, so each returns a whole-number offset inside
    /// GameCore's level-modifier range; a level value below the minimum returns the minimum.
    /// </summary>
    public int BodyLevelModifier(int level) => Mathf.Clamp(bodyLevelModifier.ValueAtLevel(level), GameCore.MinModifierEffectLevelModifier, GameCore.MaxModifierEffectLevelModifier);
    public int WingsLevelModifier(int level) => Mathf.Clamp(wingsLevelModifier.ValueAtLevel(level), GameCore.MinModifierEffectLevelModifier, GameCore.MaxModifierEffectLevelModifier);

    public int PrimaryWeaponLevelModifier(int level) => Mathf.Clamp(primaryWeaponLevelModifier.ValueAtLevel(level), GameCore.MinModifierEffectLevelModifier, GameCore.MaxModifierEffectLevelModifier);
    public int SecondaryWeaponLevelModifier(int level) => Mathf.Clamp(secondaryWeaponLevelModifier.ValueAtLevel(level), GameCore.MinModifierEffectLevelModifier, GameCore.MaxModifierEffectLevelModifier);

    public int ShieldLevelModifier(int level) => Mathf.Clamp(shieldLevelModifier.ValueAtLevel(level), GameCore.MinModifierEffectLevelModifier, GameCore.MaxModifierEffectLevelModifier);

    public int SpecialActionLevelModifier(int level) => Mathf.Clamp(specialActionLevelModifier.ValueAtLevel(level), GameCore.MinModifierEffectLevelModifier, GameCore.MaxModifierEffectLevelModifier);

    // 玩家的可变参数
    public float DamageReductionMultiplier(int level) => Mathf.Clamp(damageReductionMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);

    /// <summary>
    /// Like the damage reduction accessor above, each float accessor reads its parameter at the
    /// level and clamps it into the one shared multiplier range, whatever stat it scales.
    /// </summary>
    public float MovementSpeedMultiplier(int level) => Mathf.Clamp(movementSpeedMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);

    public float EvasionInvincibilityTimeMultiplier(int level) => Mathf.Clamp(evasionInvincibilityTimeMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);
    public float EvasionCooldownMultiplier(int level) => Mathf.Clamp(evasionCooldownMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);
    public float EvasionSpeedMultiplierMultiplier(int level) => Mathf.Clamp(evasionSpeedMultiplierMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);

    public float ShieldSizeMultiplier(int level) => Mathf.Clamp(shieldSizeMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);
    public float ShieldChargeRateMultiplier(int level) => Mathf.Clamp(shieldChargeRateMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);
    public float ShieldConsumeRateMultiplier(int level) => Mathf.Clamp(shieldConsumeRateMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);
    public float ShieldCooldownMultiplier(int level) => Mathf.Clamp(shieldCooldownMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);
    public float ShieldSpeedMultiplierMultiplier(int level) => Mathf.Clamp(shieldSpeedMultiplierMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);


    public float WeaponsBulletsMultiplier(int level) => Mathf.Clamp(weaponsBulletsMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);
    public float WeaponsCooldownMultiplier(int level) => Mathf.Clamp(weaponsCooldownMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);
    public float WeaponsThresholdMultiplier(int level) => Mathf.Clamp(weaponsThresholdMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);

    // 子弹或弹道的可变参数
    public float ProjectilesDamageMultiplier(int level) => Mathf.Clamp(projectilesDamageMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);
    /// <summary>
    /// Projectile multipliers are read and clamped the same way as the player ones, and none of
    /// them depends on the level modifiers above.
    /// </summary>
    public float ProjectilesScaleMultiplier(int level) => Mathf.Clamp(projectilesScaleMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);
    public float ProjectilesSpeedMultiplier(int level) => Mathf.Clamp(projectilesSpeedMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);
    public float ProjectilesDurationMultiplier(int level) => Mathf.Clamp(projectilesDurationMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);
    public float ProjectilesRangeMultiplier(int level) => Mathf.Clamp(projectilesRangeMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);
    public float ProjectilesExplosionScaleMultiplier(int level) => Mathf.Clamp(projectilesExplosionScaleMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);
    public float ProjectilesExplosionTimeMultiplier(int level) => Mathf.Clamp(projectilesExplosionTimeMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);
    public float ProjectilesFindRangeMultiplier(int level) => Mathf.Clamp(projectilesFindRangeMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);
    public float ProjectilesRotationSpeedMultiplier(int level) => Mathf.Clamp(projectilesRotationSpeedMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);
    public float ProjectilesSelfEffectChanceMultiplier(int level) => Mathf.Clamp(projectilesSelfEffectChanceMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);
    public float ProjectilesTargetEffectChanceMultiplier(int level) => Mathf.Clamp(projectilesTargetEffectChanceMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);

    // 标记行动的可变参数
    public float SpecialChargeRateMultiplier(int level) => Mathf.Clamp(specialChargeRateMultiplier.ValueAtLevel(level), GameCore.MinModifierEffectMultiplier, GameCore.MaxModifierEffectMultiplier);
}

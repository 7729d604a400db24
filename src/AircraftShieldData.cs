/*
 * Describes a shield part asset: its shield and cover types, an optional effect, and per-level
 * stats, each read from a FloatParameter at the given level and clamped to GameCore bounds.
 * Protection and Efficiency turn those clamped stats into scores by scaling each to 0..1 across
 * its bound range and adding or subtracting the results. The prefab setter accepts only null or an
 * object with an AircraftShield component on itself or a child.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using UnityEngine.UIElements;

[CreateAssetMenu(menuName = "ScriptableObjects/Aircrafts/ShieldData")]
public class AircraftShieldData : AircraftPartData
{
    #region Definitions
    // Shield types
    public enum ShieldTypes
    {
        TimeBased, // max, duration, 
        HealthBased,
        Passive
    }

    // Cover types
    public enum CoverTypes
    {
        /// <summary>
        /// Cover choice feeds Protection; None, and any value other than the three below, keeps the
        /// None multiplier.
        /// </summary>
        None,
        Front,
        Semi,
        Full
    }
    #endregion

    #region Fields
    // Equipment data fields
    [SerializeField, EnumToggleButtons, BoxGroup("Parameters")]
    ShieldTypes shieldType;
    [SerializeField, EnumToggleButtons, BoxGroup("Parameters")]
    CoverTypes coverType;
    [SerializeField, BoxGroup("Parameters")]
    BaseEffectData effect; // Special for this item
    [SerializeField, BoxGroup("Parameters")]
    FloatParameter size;
    [SerializeField, BoxGroup("Parameters")]
    FloatParameter chargeRate;
    [SerializeField, BoxGroup("Parameters")]
    FloatParameter consumeRate;
    [SerializeField, BoxGroup("Parameters")]
    FloatParameter health;
    [SerializeField, BoxGroup("Parameters")]
    FloatParameter cooldown;
    [SerializeField, BoxGroup("Parameters")]
    FloatParameter speedMultiplier;
    [SerializeField, BoxGroup("Parameters")]
    FloatParameter effectChance;
    #endregion

    #region Properties
    public ShieldTypes ShieldType { get { return shieldType; } private set { shieldType = value; } }
    public CoverTypes CoverType { get { return coverType; } private set { coverType = value; } }
    public BaseEffectData Effect { get { return effect; } private set { effect = value; } }
    #endregion

    #region Privates
    // Returns true for the model being compatible with this component, its really slow with getcomponentinchildren though
    protected override void SetGameObject(GameObject newGameObject)
    {
        // Reassigning the current prefab does nothing and skips the component search.
        if (newGameObject == gameObject)
            return;

        // A null prefab clears the slot; otherwise the found component converts to true, and a
        // prefab without one leaves the old value in place.
        bool isCorrectType = (newGameObject == null) || newGameObject.GetComponentInChildren<AircraftShield>();
        if (isCorrectType)
            gameObject = newGameObject;
    }
    #endregion

    #region ParameterFunctions
    // Helper functions for min and max values
    public float Size(int level) { return Mathf.Clamp(size.ValueAtLevel(level), GameCore.MinShieldSize, GameCore.MaxShieldSize); } // o.2=Min, 3=Max
    /// <summary>
    /// Each stat evaluates its FloatParameter at the level and clamps it, so callers never get a
    /// value outside the GameCore range, whatever the curve gives.
    /// </summary>
    public float ChargeRate(int level) { return Mathf.Clamp(chargeRate.ValueAtLevel(level), GameCore.MinShieldChargeRate, GameCore.MaxShieldChargeRate); } // o=Min, 400=Max
    public float ConsumeRate(int level) { return Mathf.Clamp(consumeRate.ValueAtLevel(level), GameCore.MinShieldConsumeRate, GameCore.MaxShieldConsumeRate); } // o=Min, 400=Max
    public float Health(int level) { return Mathf.Clamp(health.ValueAtLevel(level), GameCore.MinShieldHealth, GameCore.MaxShieldHealth); } // 1000=Min, 10000=Max
    public float Cooldown(int level) { return Mathf.Clamp(cooldown.ValueAtLevel(level), GameCore.MinShieldCooldown, GameCore.MaxShieldCooldown); } // o=min, 3=Max
    public float SpeedMultiplier(int level) { return Mathf.Clamp(speedMultiplier.ValueAtLevel(level), GameCore.MinShieldSpeedMultiplier, GameCore.MaxShieldSpeedMultiplier); } // 0=Min, 3=max
    public float EffectChance(int level) { return Mathf.Clamp(effectChance.ValueAtLevel(level), GameCore.MinEffectChance, GameCore.MaxEffectChance); } // 0=min, 1=Max

    // Protection is a funcion of:
    // 1) Size +[0.5, 1.5]
    // 2) Health +[0, 1]
    // 3) Speed Multiplier +[0, 1]
    // 4) Cover Type +0 for None, +0.25 for Front, +0.5 for Semi, +1 for Full, max = 2.75
    public float Protection(int level)
    {
        // Size scoring: a size under 1 is first inverted (0.5 becomes 2). The next statement sits
        // outside that if and runs for every size, mapping it to (size - 1) / (MaxShieldSize - 1),
        // so a size of 1 scores 0 and 0.5 scores the same as 2.
        float fromSize = Size(level);
        float fromCover = GameCore.ShieldCoverMultiplierNone;
        // Health and speed are scaled to 0..1 over their clamp bounds, so a health halfway between
        // MinShieldHealth and MaxShieldHealth scores 0.5.
        float fromHealth = (Health(level) - GameCore.MinShieldHealth) / (GameCore.MaxShieldHealth-GameCore.MinShieldHealth);
        float fromSpeed = (SpeedMultiplier(level) - GameCore.MinShieldSpeedMultiplier) / (GameCore.MaxShieldSpeedMultiplier-GameCore.MinShieldSpeedMultiplier);

        // We will consider here that the size of 1 is equivalent to 2 for the calculations (1/0.2)
        if (fromSize < 1) fromSize = (1.0f/fromSize); fromSize = (fromSize - 1) / (GameCore.MaxShieldSize-1);

        if (coverType == CoverTypes.Front) fromCover = GameCore.ShieldCoverMultiplierFront;
        else if (coverType == CoverTypes.Semi) fromCover = GameCore.ShieldCoverMultiplierSemi;
        else if (coverType == CoverTypes.Full) fromCover = GameCore.ShieldCoverMultiplierFull;

        return fromSize + fromHealth + fromSpeed + fromCover;
    }

    // Efficiency function
    // 1) Consume Rate -[0-1]
    // 2) Cooldown -[0-1]
    // 3) Charge Rate +[0-1]
    public float Efficiency(int level)
    {
        // Each term lies in 0..1 because its stat is already clamped, so the result runs from -2
        // to 1; charge at its maximum with consume and cooldown at their minimums gives 1 - 0 - 0
        // = 1.
        float fromCharge = (ChargeRate(level) - GameCore.MinShieldChargeRate) / (GameCore.MaxShieldChargeRate - GameCore.MinShieldChargeRate);
        float fromConsume = (ConsumeRate(level) - GameCore.MinShieldConsumeRate) / (GameCore.MaxShieldConsumeRate - GameCore.MinShieldConsumeRate);
        float fromCooldown = (Cooldown(level) - GameCore.MinShieldCooldown) / (GameCore.MaxShieldCooldown - GameCore.MinShieldCooldown);

        return fromCharge - fromConsume - fromCooldown;
    }
    #endregion
}

/*
 * Shows the stats of a shield part, either alone or against a second shield. It pages over the
 * stat slots like the body view, but with eight stats and a no-shield message. SetSingleData or
 * SetComparisonData store the parts, levels and mode, then ShowData draws the current page. When
 * DisplayUpgrade is set, ShowData also shows the first shield's upgrade cost. The base class's
 * NextPage and PrevPage call ShowData again after moving currentPage, so the stored parts must
 * stay set between calls.
 */
using System;
using UnityEngine;

public class UIAircraftPartShield : UIAircraftPart
{
    [SerializeField] protected GameObject noShieldText;

    private AircraftShieldData shieldData_1;
    private AircraftShieldData shieldData_2;
    private int level_1;
    private int level_2;

    protected override void Awake()
    {
        // There are eight stats, so with three slots 8 / 3 rounds up to 3 pages.
        maxPages = (int)Math.Ceiling(8f / statSlots.Count); //has to go before base.Awake() so that the max pages text displays the correct number.
        base.Awake();
    }

    public void SetSingleData(AircraftShieldData shieldData_1, int level_1)
    {
        this.shieldData_1 = shieldData_1;
        // Single mode drops any earlier second shield and level so that none stays stored.
        this.shieldData_2 = null;
        this.level_1 = level_1;
        this.level_2 = 0;
        displayMode = DisplayModes.Single;
        ShowData();
    }
    public void SetComparisonData(AircraftShieldData shieldData_1, int level_1, AircraftShieldData shieldData_2, int level_2)
    {
        this.shieldData_1 = shieldData_1;
        this.shieldData_2 = shieldData_2;
        this.level_1 = level_1;
        this.level_2 = level_2;
        displayMode = DisplayModes.Compare;
        ShowData();
    }

    #region PAGE CONTROLS

    protected override void ShowData()
    {
        if (displayMode == DisplayModes.Single) ShowSingle();
        else ShowCompare();

        // The upgrade cost always follows the first shield and level, even in compare mode.
        if(DisplayUpgrade) SetUpgradeCost(shieldData_1, level_1);
    }

    /// <summary>
    /// Displays data for one aircraft part.
    /// </summary>
    public void ShowSingle()
    {
        // This is the first stat number on the current page. With three slots, page 3 starts at 6,
        // so it shows the self effect, its chance and one hidden slot.
        int index = (currentPage - 1) * statSlots.Count;
        if (shieldData_1 == null)
        {
            Clear();
            // Clear hides the main info, the footer and the slots, and the no-shield message is
            // then shown in their place.
            noShieldText.SetActive(true);
            return;
        }
        footer.SetActive(true);
        noShieldText.SetActive(false);
        mainInfo.Fill(shieldData_1.Name, level_1);
        for (int i = 0; i < statSlots.Count; i++)
        {
            UIAircraftStat slot = statSlots[i];

            // Size is scaled by 100 and shown on a 20 to 300 range. Charge and consume rates are
            // shown as 100 divided by the rate, with the range passed from positive infinity down
            // to 0.25. For most stats the last argument is true only when the value is above zero,
            // but the effect chance depends on whether an effect exists.
            if (index == 0) slot.Fill(GameCore.StatsDictionary.StatShieldSize, shieldData_1.Size(level_1)*100, 20, 300);
            else if (index == 1) slot.Fill(GameCore.StatsDictionary.StatShieldChargeRate, 100 / shieldData_1.ChargeRate(level_1), float.PositiveInfinity, 0.25f, shieldData_1.ChargeRate(level_1) > 0);
            else if (index == 2) slot.Fill(GameCore.StatsDictionary.StatShieldConsumeRate, 100 / shieldData_1.ConsumeRate(level_1), float.PositiveInfinity, 0.25f, shieldData_1.ConsumeRate(level_1) > 0);
            else if (index == 3) slot.Fill(GameCore.StatsDictionary.StatTotalHealth, shieldData_1.Health(level_1), GameCore.MinShieldHealth, GameCore.MaxShieldHealth, shieldData_1.Health(level_1) > 0);
            else if (index == 4) slot.Fill(GameCore.StatsDictionary.StatShieldCooldown, shieldData_1.Cooldown(level_1), GameCore.MinShieldCooldown, GameCore.MaxShieldCooldown, shieldData_1.Cooldown(level_1) > 0);
            else if (index == 5) slot.Fill(GameCore.StatsDictionary.StatShieldSpeedMultiplier, shieldData_1.SpeedMultiplier(level_1) * 100, 0, 300f, shieldData_1.SpeedMultiplier(level_1) > 0);
            else if (index == 6) slot.Fill(GameCore.StatsDictionary.StatSelfEffect, shieldData_1.Effect?.EffectName ?? GameCore.StatsDictionary.Empty, shieldData_1.Effect != null);
            else if (index == 7) slot.Fill(GameCore.StatsDictionary.StatSelfEffectChance, shieldData_1.EffectChance(level_1) * 100, 0, 100f, shieldData_1.Effect != null);
            else slot.Hide();

            index++;
        }
    }

    /// <summary>
    /// Displays the comparison of two aircraft parts.
    /// </summary>
    public void ShowCompare()
    {
        int index = (currentPage - 1) * statSlots.Count;
        footer.SetActive(true);
        // In compare mode the no-shield message stays hidden even when a side is null. That side's
        // values arrive as null through the ?. operators, and 100 divided by a null rate also
        // stays null.
        noShieldText.SetActive(false);
        // The heading names the second shield, or shows the Empty text when there is none,
        // together with both levels.
        mainInfo.Fill(shieldData_2?.Name ?? GameCore.StatsDictionary.Empty, level_1, level_2);
        for (int i = 0; i < statSlots.Count; i++)
        {
            UIAircraftStat slot = statSlots[i];
            // The last argument is false for the charge rate and the cooldown and true for the
            // others. The effect row uses the text overload, with the Empty text standing in for a
            // missing effect on either side.
            if (index == 0) slot.Fill(GameCore.StatsDictionary.StatShieldSize, shieldData_1?.Size(level_1)*100, shieldData_2?.Size(level_2)*100, 20, 300, true);
            else if (index == 1) slot.Fill(GameCore.StatsDictionary.StatShieldChargeRate, 100 / shieldData_1?.ChargeRate(level_1), 100 / shieldData_2?.ChargeRate(level_2), float.PositiveInfinity, 0.25f, false);
            else if (index == 2) slot.Fill(GameCore.StatsDictionary.StatShieldConsumeRate, 100 / shieldData_1?.ConsumeRate(level_1), 100 / shieldData_2?.ConsumeRate(level_2), float.PositiveInfinity, 0.25f, true);
            else if (index == 3) slot.Fill(GameCore.StatsDictionary.StatTotalHealth, shieldData_1?.Health(level_1), shieldData_2?.Health(level_2), GameCore.MinShieldHealth, GameCore.MaxShieldHealth, true);
            else if (index == 4) slot.Fill(GameCore.StatsDictionary.StatShieldCooldown, shieldData_1?.Cooldown(level_1), shieldData_2?.Cooldown(level_2), GameCore.MinShieldCooldown, GameCore.MaxShieldCooldown, false);
            else if (index == 5) slot.Fill(GameCore.StatsDictionary.StatShieldSpeedMultiplier, shieldData_1?.SpeedMultiplier(level_1) * 100f, shieldData_2?.SpeedMultiplier(level_2) * 100f, 0, 300f, true);
            else if (index == 6) slot.Fill(GameCore.StatsDictionary.StatSelfEffect, shieldData_1?.Effect?.EffectName ?? GameCore.StatsDictionary.Empty, shieldData_2?.Effect?.EffectName ?? GameCore.StatsDictionary.Empty);
            else if (index == 7) slot.Fill(GameCore.StatsDictionary.StatSelfEffectChance, shieldData_1?.EffectChance(level_1) * 100f, shieldData_2?.EffectChance(level_2) * 100f, 0, 100f, true);
            else slot.Hide();

            index++;
        }
    }

    #endregion
}

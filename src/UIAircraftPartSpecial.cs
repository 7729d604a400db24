/*
 * Shows the stats of a special action, either alone or against a second one, paged over the stat
 * slots with seven stats and a no-special message. Special actions come in several subclasses, so
 * each view casts the stored data with as to each known type. A failed cast gives null, and that
 * type's stats then show zero, null or a hidden slot. SetSingleData or SetComparisonData store the
 * parts, levels and mode before ShowData draws the page. The base class's page controls redraw the
 * page after moving currentPage.
 */
using System;
using UnityEngine;

public class UIAircraftPartSpecial : UIAircraftPart
{
    [SerializeField] protected GameObject noSpecialText;
    private SpecialActionData specialData_1;
    private SpecialActionData specialData_2;
    private int level_1;
    private int level_2;

    protected override void Awake()
    {
        // There are seven stats. With four slots, 7 / 4 rounds up to 2 pages, and the second page
        // shows numbers 4 to 6 plus one hidden slot.
        maxPages = (int)Math.Ceiling(7f / statSlots.Count); //has to go before base.Awake() so that the max pages text displays the correct number.
        base.Awake();
    }

    public void SetSingleData(SpecialActionData specialData_1, int level_1)
    {
        this.specialData_1 = specialData_1;
        // Single mode drops any earlier second action and level so that none stays stored.
        this.specialData_2 = null;
        this.level_1 = level_1;
        this.level_2 = 0;
        displayMode = DisplayModes.Single;
        ShowData();
    }
    public void SetComparisonData(SpecialActionData specialData_1, int level_1, SpecialActionData specialData_2, int level_2)
    {
        this.specialData_1 = specialData_1;
        this.specialData_2 = specialData_2;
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

        // SetUpgradeCost takes the first action and level in both modes.
        if(DisplayUpgrade) SetUpgradeCost(specialData_1, level_1);
    }

    /// <summary>
    /// Displays data for one aircraft part.
    /// </summary>
    public void ShowSingle()
    {
        // This is the first stat number on the current page, found as (currentPage - 1) times the
        // slot count.
        int index = (currentPage - 1) * statSlots.Count;
        if (specialData_1 == null)
        {
            Clear();
            // With no action the UI is cleared and the no-special message is shown instead.
            noSpecialText.SetActive(true);
            return;
        }
        footer.SetActive(true);
        noSpecialText.SetActive(false);
        mainInfo.Fill(specialData_1.Name, level_1);

        // Each cast is null unless specialData_1 is of that type, so only the matching rows below
        // get real values.
        var fireFrenzyData = specialData_1 as SpecialFireFrenzyData;
        var invincibilityData = specialData_1 as SpecialInvincibilityData;
        var powerUpData = specialData_1 as SpecialPowerUpData;
        var summonData = specialData_1 as SpecialSummonData;

        for (int i = 0; i < statSlots.Count; i++)
        {
            UIAircraftStat slot = statSlots[i];

            // Charge rate is shown as 100 divided by the rate, and its range bounds are converted
            // the same way. For stats 2 to 6, an action of another type shows 0 or the Empty text,
            // and false is passed as the last argument.
            if (index == 0) slot.Fill(GameCore.StatsDictionary.StatSpecialChargeRate, 100 / specialData_1.ChargeRate(level_1), 100 / GameCore.MinSpecialChargeRate, 100 / GameCore.MaxSpecialChargeRate);
            else if (index == 1)
            {
                // Stat 1 is a duration for invincibility, summon or power-up actions, tried in
                // that order. Each uses its own range but the same label, and any other action
                // hides the slot.
                if (invincibilityData != null) slot.Fill(GameCore.StatsDictionary.StatInvincibilityDuration, invincibilityData.Duration(level_1), GameCore.MinSpecialInvincibilityDuration, GameCore.MaxSpecialInvincibilityDuration);
                else if (summonData != null) slot.Fill(GameCore.StatsDictionary.StatInvincibilityDuration, summonData.Duration(level_1), GameCore.MinSpecialSummonDuration, GameCore.MaxSpecialSummonDuration);
                else if(powerUpData != null) slot.Fill(GameCore.StatsDictionary.StatInvincibilityDuration, powerUpData.Effect.Duration(level_1), GameCore.MinSpecialPowerUpDuration, GameCore.MaxSpecialPowerUpDuration);
                else slot.Hide();
            }
            else if (index == 2) slot.Fill(GameCore.StatsDictionary.StatFireFrenzyProjectileAmount, fireFrenzyData?.ProjectilesCount(level_1) ?? 0, GameCore.MinSpecialFireProjectilesCount, GameCore.MaxSpecialFireProjectilesCount, fireFrenzyData != null);
            else if (index == 3) slot.Fill(GameCore.StatsDictionary.StatFireFrenzyAreaOfEffect, fireFrenzyData?.AreaOfEffect(level_1) ?? 0, GameCore.MinSpecialFireAreaOfEffect, GameCore.MaxSpecialFireAreaOfEffect, fireFrenzyData != null);
            else if (index == 4) slot.Fill(GameCore.StatsDictionary.StatInvincibilityHealValue, invincibilityData?.HealValue(level_1) ?? 0, GameCore.MinSpecialInvincibilityHealValue, GameCore.MaxSpecialInvincibilityHealValue, invincibilityData != null);
            else if (index == 5) slot.Fill(GameCore.StatsDictionary.StatSummonLevel, summonData?.SupportLevel(level_1) ?? 0, GameCore.MinSpecialSummonLevel, GameCore.MaxSpecialSummonLevel, summonData != null);
            else if (index == 6) slot.Fill(GameCore.StatsDictionary.StatSelfEffect, powerUpData?.Effect?.EffectName ?? GameCore.StatsDictionary.Empty, powerUpData != null);
            else slot.Hide();

            index++;
        }
    }

    /// <summary>
    /// Displays the comparison of two aircraft parts.
    /// </summary>
    public void ShowCompare()
    {
        // Unlike ShowSingle, a null first action does not clear the UI; every ?. below then yields
        // null for that side.
        int index = (currentPage - 1) * statSlots.Count;

        // Both actions are cast to every known subtype so that each side's type-specific rows can
        // be filled independently of the other side.
        var fireFrenzyData_1 = specialData_1 as SpecialFireFrenzyData;
        var invincibilityData_1 = specialData_1 as SpecialInvincibilityData;
        var powerUpData_1 = specialData_1 as SpecialPowerUpData;
        var summonData_1 = specialData_1 as SpecialSummonData;
        var fireFrenzyData_2 = specialData_2 as SpecialFireFrenzyData;
        var invincibilityData_2 = specialData_2 as SpecialInvincibilityData;
        var powerUpData_2 = specialData_2 as SpecialPowerUpData;
        var summonData_2 = specialData_2 as SpecialSummonData;

        footer.SetActive(true);
        noSpecialText.SetActive(false);
        // The heading names the second action, or shows the Empty text when there is none,
        // together with both levels.
        mainInfo.Fill(specialData_2?.Name ?? GameCore.StatsDictionary.Empty, level_1, level_2);
        for (int i = 0; i < statSlots.Count; i++)
        {
            UIAircraftStat slot = statSlots[i];
            // Charge rate uses the same 100-divided conversion as ShowSingle. For stats 2 to 6, a
            // side whose type lacks the stat passes null, and the effect row passes the names with
            // no Empty fallback.
            if (index == 0) slot.Fill(GameCore.StatsDictionary.StatSpecialChargeRate, 100 / specialData_1?.ChargeRate(level_1), 100 / specialData_2?.ChargeRate(level_2), 100 / GameCore.MinSpecialChargeRate, 100 / GameCore.MaxSpecialChargeRate, false);
            else if (index == 1)
            {
                // Each duration stays null unless its side is an invincibility, summon or power-up
                // action. The checks run in turn, so a later match overwrites an earlier one. Both
                // sides use the summon duration range whatever their type.
                float? duration_1 = null;
                float? duration_2 = null;

                if (invincibilityData_1 != null) duration_1 = invincibilityData_1.Duration(level_1);
                if (summonData_1 != null) duration_1 = summonData_1.Duration(level_1);
                if (powerUpData_1 != null) duration_1 = powerUpData_1.Effect.Duration(level_1);
                if (invincibilityData_2 != null) duration_2 = invincibilityData_2.Duration(level_2);
                if (summonData_2 != null) duration_2 = summonData_2.Duration(level_2);
                if (powerUpData_2 != null) duration_2 = powerUpData_2.Effect.Duration(level_2);

                slot.Fill(GameCore.StatsDictionary.StatInvincibilityDuration, duration_1, duration_2, GameCore.MinSpecialSummonDuration, GameCore.MaxSpecialSummonDuration, true);
            }
            else if (index == 2) slot.Fill(GameCore.StatsDictionary.StatFireFrenzyProjectileAmount, fireFrenzyData_1?.ProjectilesCount(level_1), fireFrenzyData_2?.ProjectilesCount(level_2), GameCore.MinSpecialFireProjectilesCount, GameCore.MaxSpecialFireProjectilesCount, true);
            else if (index == 3) slot.Fill(GameCore.StatsDictionary.StatFireFrenzyAreaOfEffect, fireFrenzyData_1?.AreaOfEffect(level_1), fireFrenzyData_2?.AreaOfEffect(level_2), GameCore.MinSpecialFireAreaOfEffect, GameCore.MaxSpecialFireAreaOfEffect, true);
            else if (index == 4) slot.Fill(GameCore.StatsDictionary.StatInvincibilityHealValue, invincibilityData_1?.HealValue(level_1), invincibilityData_2?.HealValue(level_2), GameCore.MinSpecialInvincibilityHealValue, GameCore.MaxSpecialInvincibilityHealValue, true);
            else if (index == 5) slot.Fill(GameCore.StatsDictionary.StatSummonLevel, summonData_1?.SupportLevel(level_1), summonData_2?.SupportLevel(level_2), GameCore.MinSpecialSummonLevel, GameCore.MaxSpecialSummonLevel,true);
            else if (index == 6) slot.Fill(GameCore.StatsDictionary.StatSelfEffect, powerUpData_1?.Effect?.EffectName, powerUpData_2?.Effect?.EffectName);
            else slot.Hide();

            index++;
        }
    }
#endregion
}

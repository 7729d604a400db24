/*
 * Shows the stats of a body part, either alone or side by side with a second body, spread across
 * pages of stat slots. SetSingleData or SetComparisonData store the parts and levels, set the mode
 * and call ShowData. The base class's NextPage and PrevPage also call ShowData after moving
 * currentPage, so the stored parts must stay set between calls. There are four stats, and each
 * page shows as many of them as there are slots.
 */
using System;

public class UIAircraftPartBody : UIAircraftPart
{
    private AircraftBodyData bodyData_1;
    private AircraftBodyData bodyData_2;
    private int level_1;
    private int level_2;

    protected override void Awake()
    {
        // Four is the number of stats that ShowSingle and ShowCompare can show, so with three
        // slots 4 / 3 rounds up to 2 pages.
        maxPages = (int)Math.Ceiling(4f / statSlots.Count); //has to go before base.Awake() so that the max pages text displays the correct number.
        base.Awake();
    }

    public void SetSingleData(AircraftBodyData bodyData_1, int level_1)
    {
        this.bodyData_1 = bodyData_1;
        // Single mode drops any earlier second part and level so that none stays stored.
        this.bodyData_2 = null;
        this.level_1 = level_1;
        this.level_2 = 0;
        displayMode = DisplayModes.Single;
        ShowData();
    }
    public void SetComparisonData(AircraftBodyData bodyData_1, int level_1, AircraftBodyData bodyData_2, int level_2)
    {
        this.bodyData_1 = bodyData_1;
        this.bodyData_2 = bodyData_2;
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

        // The upgrade cost always follows the first part and level, in both modes.
        if(DisplayUpgrade) SetUpgradeCost(bodyData_1, level_1);
    }

    /// <summary>
    /// Displays data for one aircraft part.
    /// </summary>
    protected void ShowSingle()
    {
        // This is the number of the first stat on the current page. With three slots, page 2
        // starts at 3, so slot 0 shows the secondary weapon amount and the other two slots are
        // hidden.
        int index = (currentPage - 1) * statSlots.Count;

        if (bodyData_1 == null)
        {
            // With no part the whole UI is cleared, including the footer that the branch below
            // turns back on.
            Clear();
            return;
        }
        footer.SetActive(true);
        mainInfo.Fill(bodyData_1.Name, level_1);
        for (int i = 0; i < statSlots.Count; i++)
        {
            UIAircraftStat slot = statSlots[i];

            // Each stat number maps to one stat and its display range. Damage reduction is scaled
            // by 100 to read as a percent on a 0 to 50 range, and any number past 3 hides its
            // slot.
            if (index == 0) slot.Fill(GameCore.StatsDictionary.StatTotalHealth, bodyData_1.TotalHealth(level_1), GameCore.MinTotalHealth, GameCore.MaxTotalHealth);
            else if (index == 1) slot.Fill(GameCore.StatsDictionary.StatDamageReduction, bodyData_1.DamageReduction(level_1) * 100f, 0, 50);
            else if (index == 2) slot.Fill(GameCore.StatsDictionary.StatPrimaryWeaponAmount, bodyData_1.PrimWpnAmount(level_1), GameCore.MinWeaponAmount, GameCore.MaxWeaponAmount);
            else if (index == 3) slot.Fill(GameCore.StatsDictionary.StatSecondaryWeaponAmount, bodyData_1.SecWpnAmount(level_1), GameCore.MinWeaponAmount, GameCore.MaxWeaponAmount);
            else slot.Hide();

            index++;
        }
    }

    /// <summary>
    /// Displays the comparison of two aircraft parts.
    /// </summary>
    protected void ShowCompare()
    {
        int index = (currentPage - 1) * statSlots.Count;

        footer.SetActive(true);
        // The heading shows the second part's name, or the Empty text when there is none, together
        // with both levels.
        mainInfo.Fill(bodyData_2?.Name ?? GameCore.StatsDictionary.Empty, level_1, level_2);
        for (int i = 0; i < statSlots.Count; i++)
        {
            UIAircraftStat slot = statSlots[i];
            // Unlike ShowSingle, a missing part does not clear the UI; the ?. operators pass null
            // for that side's values instead.
            if (index == 0) slot.Fill(GameCore.StatsDictionary.StatTotalHealth, bodyData_1?.TotalHealth(level_1), bodyData_2?.TotalHealth(level_2), GameCore.MinTotalHealth, GameCore.MaxTotalHealth, true);
            else if (index == 1) slot.Fill(GameCore.StatsDictionary.StatDamageReduction, bodyData_1?.DamageReduction(level_1) * 100f, bodyData_2?.DamageReduction(level_2) * 100f, 0, 50, true);
            else if (index == 2) slot.Fill(GameCore.StatsDictionary.StatPrimaryWeaponAmount, bodyData_1?.PrimWpnAmount(level_1), bodyData_2?.PrimWpnAmount(level_2), GameCore.MinWeaponAmount, GameCore.MaxWeaponAmount, true);
            else if (index == 3) slot.Fill(GameCore.StatsDictionary.StatSecondaryWeaponAmount, bodyData_1?.SecWpnAmount(level_1), bodyData_2?.SecWpnAmount(level_2), GameCore.MinWeaponAmount, GameCore.MaxWeaponAmount, true);
            else slot.Hide();

            index++;
        }
    }
    #endregion
}

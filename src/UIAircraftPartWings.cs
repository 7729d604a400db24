/*
 * Shows the stats of one set of wings, or compares two, in the same paged slot layout as the
 * weapon panel but with four stats. SetSingleData and SetComparisonData store the wings, levels
 * and shield flag, then ShowData draws the chosen mode and, when DisplayUpgrade is set, the
 * upgrade cost of the first wings. In single mode a shield shows the evasion-prevented text and
 * greys the three evasion rows; the comparison view does not read the shield flag.
 */
using UnityEngine;
using UnityEngine.Localization;
using static GameCore;

// ========================================================================================
public class UIAircraftPartWings : UIAircraftPart
{
    /// <summary>
    /// Set from hasShield in single mode only; comparison draws leave it in whatever state it had.
    /// </summary>
    [SerializeField]
    private GameObject evasionPreventedText;

    private AircraftWingsData wingsData_1;
    private AircraftWingsData wingsData_2;
    private int level_1;
    private int level_2;
    private bool hasShield;

    // ----------------------------------------------------------------------------------------
    protected override void Awake()
    {
        // Four stats, indices 0 to 3: with 3 slots this gives ceil(1.33) = 2 pages, the second
        // holding only stat 3.
        maxPages = (int)Mathf.Ceil(4.0f / statSlots.Count);
        base.Awake();
    }
    
    // ----------------------------------------------------------------------------------------
    public void SetSingleData(AircraftWingsData wingsData_1, int level_1,
                              bool hasShield = false)
    {
        this.wingsData_1 = wingsData_1;
        this.wingsData_2 = null;
        this.level_1 = level_1;
        this.level_2 = 0;
        this.hasShield = hasShield;
        displayMode = DisplayModes.Single;
        ShowData();
    }

    // ----------------------------------------------------------------------------------------
    public void SetComparisonData(AircraftWingsData wingsData_1, int level_1, bool hasShield,
                                  AircraftWingsData wingsData_2, int level_2)
    {
        // hasShield is stored here as well, but ShowCompare does not read it.
        this.wingsData_1 = wingsData_1;
        this.wingsData_2 = wingsData_2;
        this.level_1 = level_1;
        this.level_2 = level_2;
        this.hasShield = hasShield;
        displayMode = DisplayModes.Compare;
        ShowData();
    }

    // ----------------------------------------------------------------------------------------
    protected override void ShowData()
    {
        switch (displayMode)
        {
            case DisplayModes.Single: ShowSingle(); break;
            case DisplayModes.Compare: ShowCompare(); break;
        }

        // The cost is for the first wings and level in both modes.
        if (DisplayUpgrade)
        {
            SetUpgradeCost(wingsData_1, level_1);
        }
    }

    // ----------------------------------------------------------------------------------------
    protected void ShowSingle()
    {
        // First stat index on this page, counting currentPage from 1 as in the weapon panel.
        int statToDisplay = (currentPage - 1) * statSlots.Count;
        if (wingsData_1 == null)
        {
            // No wings: the rows are cleared and the method returns before the footer or shield
            // text are touched.
            Clear();
            return;
        }
        footer.SetActive(true);

        mainInfo.Fill(wingsData_1.Name, level_1);
        evasionPreventedText.SetActive(hasShield);
        for (int i = 0; i < statSlots.Count; i++)
        {
            UIAircraftStat statSlot = statSlots[i];
            if (statToDisplay == 0)
            {
                statSlot.Fill(StatsDictionary.StatMovementSpeed,
                              wingsData_1.MovementSpeed(level_1), MinMovementSpeed, MaxMovementSpeed, true);
            }
            else if (statToDisplay == 1)
            {
                // The evasion rows are greyed when a shield is fitted.
                statSlot.Fill(StatsDictionary.StatEvasionCooldown,
                              wingsData_1.EvasionCooldown(level_1), MinEvasionCooldown, MaxEvasionCooldown, !hasShield);
            }
            else if (statToDisplay == 2)
            {
                statSlot.Fill(StatsDictionary.StatEvasionInvincibility,
                              wingsData_1.EvasionInvincibilityTime(level_1), MinEvasionInvincibility, MaxEvasionInvincibility, !hasShield);
            }
            else if (statToDisplay == 3)
            {
                // Shown as a percentage on a 100 to 300 scale, e.g. 1.25 becomes 125.
                statSlot.Fill(StatsDictionary.StatEvasionSpeedMultiplier,
                              wingsData_1.EvasionSpeedMultiplier(level_1) * 100, 100, 300, !hasShield);
            }
            else
            {
                statSlot.Hide();
            }

            statToDisplay++;
        }
    }

    // ----------------------------------------------------------------------------------------
    protected void ShowCompare()
    {
        int statToDisplay = (currentPage - 1) * statSlots.Count;
        footer.SetActive(true);
        
        // The header shows the second wings' name with both levels.
        mainInfo.Fill(wingsData_2?.Name ?? StatsDictionary.Empty, level_1, level_2);
        for (int i = 0; i < statSlots.Count; i++)
        {
            UIAircraftStat statSlot = statSlots[i];
            if (statToDisplay == 0)
            {
                statSlot.Fill(StatsDictionary.StatMovementSpeed,
                              wingsData_1?.MovementSpeed(level_1),
                              wingsData_2?.MovementSpeed(level_2), MinMovementSpeed, MaxMovementSpeed, true);
            }
            else if (statToDisplay == 1)
            {
                // Lower cooldown is better, so greaterIsBetter is false; the other rows count
                // higher as better.
                statSlot.Fill(StatsDictionary.StatEvasionCooldown,
                              wingsData_1?.EvasionCooldown(level_1),
                              wingsData_2?.EvasionCooldown(level_2), MinEvasionCooldown, MaxEvasionCooldown, false);
            }
            else if (statToDisplay == 2)
            {
                statSlot.Fill(StatsDictionary.StatEvasionInvincibility,
                              wingsData_1?.EvasionInvincibilityTime(level_1),
                              wingsData_2?.EvasionInvincibilityTime(level_2), MinEvasionInvincibility, MaxEvasionInvincibility, true);
            }
            else if (statToDisplay == 3)
            {
                statSlot.Fill(StatsDictionary.StatEvasionSpeedMultiplier,
                              wingsData_1?.EvasionSpeedMultiplier(level_1) * 100,
                              wingsData_2?.EvasionSpeedMultiplier(level_2) * 100, 100, 300, true);
            }
            else
            {
                // Slots past stat 3 are hidden.
                statSlot.Hide();
            }

            statToDisplay++;
        }
    }
}

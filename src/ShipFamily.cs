using static GameCore;
using UnityEngine;

/// <summary>
/// Ship family settings: mixing and weapon-swap rules, area and level-up cost curve.
/// </summary>
[CreateAssetMenu(menuName = "ScriptableObjects/Ships/ShipFamily")]
public class ShipFamily : ScriptableObject
{
    #region Serialized Fields

    /// <summary>
    /// The family's unique id.
    /// </summary>
    public string ID;

    public string Name;

    /// <summary>
    /// If a part's weapon can be swapped with another ship weapon.
    /// </summary>
    public bool AllowWeaponSwap;

    /// <summary>
    /// If a part from this family can be mixed with another family.
    /// </summary>
    public bool AllowFamilyMix;

    public Sprite Logo;

    public int AreaIndex;

    public int BaseLevelUpCost;

    public int GrowthLevelUpCost;

    public int GrowthQuadLevelUpCost;

    #endregion

    /// <summary>
    /// Quadratic cost: with base 100, growth 20 and quadratic growth 5, level 2 costs 100 + 40 + 20
    /// = 160.
    /// </summary>
    public int GetLevelUpCostAtLevel(int level)
    {
        return BaseLevelUpCost + GrowthLevelUpCost * level + GrowthQuadLevelUpCost * level * level;
    }
}

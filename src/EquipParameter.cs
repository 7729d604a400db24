/*
 * Readonly display descriptions for equipment stats: a localized name, whether a lower value is
 * better, and whether to show the number. The float variant adds the value range, decimal count
 * and unit, all set once in the constructors.
 */
using UnityEngine.Localization;

public class EquipParameter
{
    public readonly LocalizedString Name;
    public readonly bool LowerIsBetter;
    public readonly bool DisplayValue = true;

    public EquipParameter(LocalizedString name, bool lowerIsBetter, bool displayValue)
    {
        Name = name;
        LowerIsBetter = lowerIsBetter;
        DisplayValue = displayValue;
    }
}

public class EquipFloatParameter : EquipParameter
{
    public readonly float MinValue;
    public readonly float MaxValue;
    public readonly int NumDecimals = 2;
    public readonly string UOM = "";

    public EquipFloatParameter(LocalizedString name, bool lowerIsBetter, bool displayValue, float minValue, float maxValue, int numDecimals, string uom) : base(name, lowerIsBetter, displayValue)
    {
        MinValue = minValue;
        MaxValue = maxValue;
        NumDecimals = numDecimals;
        UOM = uom;
    }
}

using Sirenix.OdinInspector;
using System;
using UnityEngine;

// Aircraft part stats augment with a determined formula depending on the level of the aircraft part.
// We use this class to represent an IntParameter and to be able to use its helper function ValueAtLevel
// to determine the exact parameter value at the level we are asking for, this covers linear primary,
// secondary and tertiary formulas.
[Serializable]
public class IntParameter
{
    [SerializeField, HorizontalGroup()]
    int baseValue; // Base value when level is zero

    [SerializeField, HorizontalGroup()]
    float growthFactor; // Linear factor for the level, on the primary formula

    [SerializeField, HorizontalGroup()]
    float growthQuadFactor; // Quadratic factor for the level, on the secondary formula

    public int ValueAtLevel(int level)
    {
        // Rounded to the nearest int after the float sum; for example base 10, linear 1.5 and quad
        // 0.25 at level 2 give 10 + 3 + 1 = 14.
        return Mathf.RoundToInt(baseValue + (level * growthFactor) + ((level * level) * growthQuadFactor) );
    }
}

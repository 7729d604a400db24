using Sirenix.OdinInspector;
using System;
using UnityEngine;


// Aircraft part stats augment with a determined formula depending on the level of the aircraft part.
// We use this class to represent a float parameter and to be able to use its helper function 
// ValueAtLevel to determine the exact parameter value at the level we are asking for,
// this covers linear primary, 
// secondary and tertiary formulas.
[Serializable]
public class FloatParameter
{
    [SerializeField, HorizontalGroup()]
    private float baseValue; // Base value when level is zero

    [SerializeField, HorizontalGroup()]
    private float growthFactor; // Linear factor for the level, on the primary formula

    [SerializeField, HorizontalGroup()]
    private float growthQuadFactor; // Quadratic factor for the level, on the secondary formula

    public float ValueAtLevel(int level)
    {
        // Not rounded or clamped here; the part getters clamp the result. For example base 1,
        // linear 0.5 and quad 0.1 at level 3 give 1 + 1.5 + 0.9 = 3.4.
        return baseValue + (level * growthFactor) + ((level * level) * growthQuadFactor);
    }
}

/*
 * Records one collision target with its list of colliders and a float time. Formats them as text,
 * with "NULL" standing in for any missing target or collider name.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActiveCollision
{
    public GameObject Target;
    public List<Collider> Colliders = new List<Collider>();
    public int Count => Colliders.Count;
    public float Time;

    /// <summary>
    /// The list starts with exactly the one collider passed in; more can be added through the
    /// public list.
    /// </summary>
    public ActiveCollision(GameObject target, Collider collider, float time)
    {
        Target = target;
        Colliders.Add(collider);
        Time = time;
    }

    public override string ToString()
    {
        string toString = "";
        toString += "Target: '" + (Target?.name ?? "NULL") + "'; Colliders: ";
        string separator = "";
        foreach (Collider collider in Colliders)
        {
            toString += separator + "'" + (collider?.name ?? "NULL") + "'";
            separator = ", ";
        }
        toString += "; Time: " + Time;
        return toString;
    }
}

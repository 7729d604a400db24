using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;

/// <summary>
/// Whole-aircraft ratings (health, resistance, armament, speed, evasion, fire power, reach, extras,
/// protection, efficiency, special charge) for one aircraft, or two compared.
/// </summary>
public class UIAircraftStats : MonoBehaviour
{
    /// <summary>
    /// Filled in rating order; slots past the last rating are hidden.
    /// </summary>
    [SerializeField] private List<UIAircraftStat> statSlots = new List<UIAircraftStat>();

    private const int StatCount = 11;

    /// <summary>
    /// Shows one aircraft; a missing part greys its ratings out. Null hides every slot.
    /// </summary>
    public void SetData(AircraftData data)
    {
        if (data == null)
        {
            Hide();
            return;
        }

        Fill(GetValues(data), null);
    }

    /// <summary>
    /// Compares data_1 (current) with data_2 (candidate); a missing value counts as 0. Both null
    /// hides every slot.
    /// </summary>
    public void SetData(AircraftData data_1, AircraftData data_2)
    {
        if (data_1 == null && data_2 == null)
        {
            Hide();
            return;
        }

        Fill(GetValues(data_1), GetValues(data_2));
    }

    /// <summary>
    /// Shows values_1, or compares it with values_2 when there is one.
    /// </summary>
    private void Fill(float?[] values_1, float?[] values_2)
    {
        for (int i = 0; i < statSlots.Count; i++)
        {
            if (i >= StatCount)
            {
                statSlots[i].Hide();
                continue;
            }
            GetStatInfo(i, out LocalizedString name, out float min, out float max, out int decimals, out bool greaterIsBetter);
            // A rating neither aircraft has is greyed out rather than compared as 0 against 0.
            if (values_2 == null || values_1[i] == null && values_2[i] == null)
                statSlots[i].Fill(name, values_1[i] ?? 0, min, max, values_1[i] != null, decimals);
            else
                statSlots[i].Fill(name, values_1[i], values_2[i], min, max, greaterIsBetter);
        }
    }

    private void Hide()
    {
        foreach (UIAircraftStat slot in statSlots) slot.Hide();
    }

    /// <summary>
    /// Label and bar range of each rating, the same ranges the part panels and the weapon
    /// parameters use.
    /// </summary>
    private static void GetStatInfo(int index, out LocalizedString name, out float min, out float max, out int decimals, out bool greaterIsBetter)
    {
        StatsStrings s = GameCore.StatsDictionary;
        decimals = 0;
        greaterIsBetter = true;
        switch (index)
        {
            case 0: name = s.StatTotalHealth; min = GameCore.MinTotalHealth; max = GameCore.MaxTotalHealth; break;
            case 1: name = s.StatResistance; min = GameCore.MinResistance; max = GameCore.MaxResistance; break;
            case 2: name = s.StatArmament; min = 2; max = 8; break;
            case 3: name = s.StatMovementSpeed; min = GameCore.MinMovementSpeed; max = GameCore.MaxMovementSpeed; break;
            case 4: name = s.StatEvasion; min = -1.3f; max = 4.2f; decimals = 2; break;
            case 5: name = s.StatFirePower; min = GameCore.MinPower; max = GameCore.MaxPower; break;
            case 6: name = s.StatReach; min = GameCore.MinReach; max = GameCore.MaxReach; break;
            case 7: name = s.StatExtras; min = GameCore.MinExtras; max = GameCore.MaxExtras; decimals = 2; break;
            case 8: name = s.StatProtection; min = GameCore.MinShieldProtection; max = GameCore.MaxShieldProtection; decimals = 2; break;
            case 9: name = s.StatEfficiency; min = -2; max = 1; decimals = 2; break;
            // Charge time (100 / rate) on an inverted bar, as the special-action panel shows it.
            default: name = s.StatSpecialChargeRate; min = 100 / GameCore.MinSpecialChargeRate; max = 100 / GameCore.MaxSpecialChargeRate; greaterIsBetter = false; break;
        }
    }

    /// <summary>
    /// The ratings of an aircraft in GetStatInfo order; null where the part they come from is
    /// missing (all null for a null aircraft).
    /// </summary>
    private static float?[] GetValues(AircraftData data)
    {
        float?[] v = new float?[StatCount];
        if (data == null) return v;

        AircraftBodyData body = data.Body;
        if (body != null)
        {
            v[0] = data.TotalHealth;
            v[1] = data.TotalHealth / (1 - body.DamageReduction(data.BodyLevel));
            v[2] = body.Armament(data.BodyLevel);
        }
        AircraftWingsData wings = data.Wings;
        if (wings != null)
        {
            v[3] = wings.MovementSpeed(data.WingsLevel);
            v[4] = wings.Evasion(data.WingsLevel);
        }
        // Fire power adds both weapons; reach and extras take the better one.
        AircraftWeaponData prim = data.PrimaryWeapon;
        AircraftWeaponData sec = data.SecondaryWeapon;
        if (prim != null || sec != null)
        {
            float power = 0, reach = 0, extras = 0;
            if (prim != null)
            {
                power += prim.Power(data.PrimaryWeaponLevel);
                reach = prim.Reach(data.PrimaryWeaponLevel);
                extras = prim.Extras(data.PrimaryWeaponLevel);
            }
            if (sec != null)
            {
                power += sec.Power(data.SecondaryWeaponLevel);
                reach = Mathf.Max(reach, sec.Reach(data.SecondaryWeaponLevel));
                extras = Mathf.Max(extras, sec.Extras(data.SecondaryWeaponLevel));
            }
            v[5] = power;
            v[6] = reach;
            v[7] = extras;
        }
        AircraftShieldData shield = data.Shield;
        if (shield != null)
        {
            v[8] = shield.Protection(data.ShieldLevel);
            v[9] = shield.Efficiency(data.ShieldLevel);
        }
        if (data.SpecialAction != null && data.SpecialChargeRate > 0) v[10] = 100 / data.SpecialChargeRate;

        return v;
    }
}

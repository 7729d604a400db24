/*
 * Holds an aircraft body's stats per upgrade level. Each stat is read from its level-indexed
 * parameter and then clamped to the limits in GameCore. Resistance and Armament are built from
 * those clamped values. Resistance divides health by the share of damage that gets through, and
 * Armament adds the two weapon counts.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/Aircrafts/BodyData")]
public class AircraftBodyData : AircraftPartData
{
    [SerializeField]
    private FloatParameter totalHealth;
    [SerializeField]
    private FloatParameter damageReduction;
    [SerializeField]
    private IntParameter primWpnAmount;
    [SerializeField]
    private IntParameter secWpnAmount;

    /// <summary>
    /// Accepts null or an object that has an AircraftBody component; any other object leaves the
    /// current reference unchanged.
    /// </summary>
    protected override void SetGameObject(GameObject newGameObject)
    {
        if (newGameObject == gameObject)
            return;

        if (newGameObject == null || newGameObject.GetComponent<AircraftBody>())
        {
            gameObject = newGameObject;
        }
    }

    public float TotalHealth(int level)
    { return Mathf.Clamp(totalHealth.ValueAtLevel(level), GameCore.MinTotalHealth, GameCore.MaxTotalHealth); }

    public float DamageReduction(int level)
    { return Mathf.Clamp(damageReduction.ValueAtLevel(level), GameCore.MinDamageReduction, GameCore.MaxDamageReduction); }

    public int PrimWpnAmount(int level)
    { return Mathf.Clamp(primWpnAmount.ValueAtLevel(level), GameCore.MinWeaponAmount, GameCore.MaxWeaponAmount); }

    public int SecWpnAmount(int level)
    { return Mathf.Clamp(secWpnAmount.ValueAtLevel(level), GameCore.MinWeaponAmount, GameCore.MaxWeaponAmount); }

    /// <summary>
    /// Example: a health of 100 with a damage reduction of 0.5 gives 100 / (1 - 0.5) = 200.
    /// </summary>
    public float Resistance(int level)
    { return TotalHealth(level) / (1 - DamageReduction(level)); }

    public int Armament(int level)
    { return PrimWpnAmount(level) + SecWpnAmount(level); }
}

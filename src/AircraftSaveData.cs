/*
 * Serializable copy of an aircraft's name, part IDs and the level of each part, built from an
 * AircraftData; RunData keeps one as the player's aircraft and ArcadeData stores one.
 */
using System;

[Serializable]
public class AircraftSaveData
{
    public string AircraftName;
    public string BodyID;
    public int BodyLevel;
    public string WingsID;
    public int WingsLevel;
    public string ShieldID;
    public int ShieldLevel;
    public string PrimWpnID;
    public int PrimWpnLevel;
    public string SecWpnID;
    public int SecWpnLevel;
    public string SpecialActionID;
    public int SpecialActionLevel;

    /// <summary>
    /// Copies the fields one by one. Body, wings and primary weapon are read without a null check,
    /// so they must be set; secondary weapon, shield and special action use ?., so a missing part
    /// saves a null ID while its level is still copied.
    /// </summary>
    public static AircraftSaveData CreateFromAircraftData(AircraftData aircraftData)
    {
        return new AircraftSaveData
        {
            AircraftName = aircraftData.Name,
            BodyID = aircraftData.Body.ID,
            BodyLevel = aircraftData.BodyLevel,
            WingsID = aircraftData.Wings.ID,
            WingsLevel = aircraftData.WingsLevel,
            PrimWpnID = aircraftData.PrimaryWeapon.ID,
            PrimWpnLevel = aircraftData.PrimaryWeaponLevel,
            SecWpnID = aircraftData.SecondaryWeapon?.ID,
            SecWpnLevel = aircraftData.SecondaryWeaponLevel,
            ShieldID = aircraftData.Shield?.ID,
            ShieldLevel = aircraftData.ShieldLevel,
            SpecialActionID = aircraftData.SpecialAction?.ID,
            SpecialActionLevel = aircraftData.SpecialActionLevel,
        };
    }
}

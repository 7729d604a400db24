using static GameCore;
using System;

/// <summary>
/// One owned part in the adventure inventory, keyed by part ID.
/// </summary>
[Serializable]
public class InventoryItemData
{
    public string AircraftPartID;
    /// <summary>
    /// The level of the aircraft part in the inventory, with 0 being the base level of the part.
    /// </summary>
    public int Level;

    /// <summary>
    /// New inventory items always start at base level 0.
    /// </summary>
    public InventoryItemData(string aicraftPartID)
    {
        AircraftPartID = aicraftPartID;
        Level = 0;
    }

    public static InventoryItemData Create(string aircraftPartID)
    {
        return new InventoryItemData(aircraftPartID);
    }
}

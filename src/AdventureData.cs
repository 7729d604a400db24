/*
 * Serializable snapshot of an adventure in progress: built aircraft, inventory parts, per-stage
 * status, chosen family, difficulty, score and area and stage position.
 */
using static GameCore;
using System;
using System.Collections.Generic;

[Serializable]
public class AdventureData
{
    public List<AircraftBuildData> Aircrafts;
    public List<InventoryItemData> InventoryItems;
    public List<StageStatusData> StageStatuses;
    public string StartingFamily;
    public string Difficulty;
    public int SelectedAircraft;
    public int Score;
    public int AreaIndex;
    public int StageIndex;
}

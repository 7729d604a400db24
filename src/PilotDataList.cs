/*
 * Persists all pilots as one JSON file under Application.persistentDataPath, using JsonUtility.
 * Load reads the whole file, or returns an empty list when the file is absent, and sorts the
 * pilots most recently loaded first; Save overwrites the file with the whole list. Update is a
 * read-modify-write: it reloads the file, copies one pilot's session fields onto the stored entry
 * with the same ID, and saves everything back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class PilotDataList
{
    public List<PilotData> List;
    /// <summary>
    /// Set lazily by SetFilePath and then reused for the rest of the process.
    /// </summary>
    private static string filePath;

    private PilotDataList()
    {
        List = new List<PilotData>();
    }

    private static void SetFilePath()
    {
        if (string.IsNullOrEmpty(filePath))
        {
            filePath = Path.Combine(Application.persistentDataPath, "pilotdata.json");
        }
    }

    public static void Save(PilotDataList data)
    {
        var jsonData = JsonUtility.ToJson(data);
        SetFilePath();
        File.WriteAllText(filePath, jsonData);
    }

    /// <summary>
    /// A pilot whose ID is not yet in the file is ignored, so a new pilot must first be added with
    /// AddPilot and saved.
    /// </summary>
    public static void Update(PilotData pilot)
    {
        var currentData = Load();
        var existingPilot = currentData.List.Find(x => x.ID == pilot.ID);

        if (existingPilot == null)
            return;

        // PlayTime becomes the pilot's play time as loaded plus the seconds since this pilot was
        // last loaded, so each session adds to the earlier ones.
        var elapsedTime = (DateTime.UtcNow - pilot.LastTimeLoaded.AsDateTime()).TotalSeconds;

        existingPilot.PlayTime = pilot.PlayTime + (int)elapsedTime;
        existingPilot.BestArcadeScore = pilot.BestArcadeScore;
        existingPilot.LastTimeLoaded = new DateAndTime(DateTime.UtcNow);
        existingPilot.AdventureData = pilot.AdventureData;
        existingPilot.EventKeys = pilot.EventKeys;

        if (pilot.AdventureData != null && string.IsNullOrEmpty(pilot.AdventureData.Difficulty))
            Debug.Log($"SAVING DATA WITH NULL DIFFICULTY!");

        Save(currentData);
    }

    public static PilotDataList Load()
    {
        var data = new PilotDataList();
        SetFilePath();

        if (!File.Exists(filePath))
            return data;

        JsonUtility.FromJsonOverwrite(File.ReadAllText(filePath), data);
        data.List.Sort();
        return data;
    }

    public void AddPilot(PilotData pilotData)
    {
        List.Add(pilotData);
    }
}

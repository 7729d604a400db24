/*
 * Persists score records as one JSON file under Application.persistentDataPath, using JsonUtility
 * in the same way as PilotDataList. Load returns an empty list when no file exists, and otherwise
 * the stored records sorted highest score first. AddRecord changes only the list in memory, so
 * Save must write the whole list back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class RecordDataList
{
    public List<RecordData> List;
    private static string filePath;

    private RecordDataList()
    {
        List = new List<RecordData>();
    }

    private static void SetFilePath()
    {
        if (string.IsNullOrEmpty(filePath))
        {
            filePath = Path.Combine(Application.persistentDataPath, "recorddata.json");
        }
    }

    public static void Save(RecordDataList data)
    {
        var jsonData = JsonUtility.ToJson(data);
        SetFilePath();
        File.WriteAllText(filePath, jsonData);
    }
    public static RecordDataList Load()
    {
        var data = new RecordDataList();
        SetFilePath();

        if (!File.Exists(filePath))
            return data;

        JsonUtility.FromJsonOverwrite(File.ReadAllText(filePath), data);
        data.List.Sort();
        return data;
    }
    public void AddRecord(RecordData recordData)
    {
        List.Add(recordData);
    }
}

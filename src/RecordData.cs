/*
 * Serializable score of one run; CompareTo orders records by descending Score, so a sort puts the
 * highest score first.
 */
using System;
using UnityEngine;

[Serializable]
public class RecordData : IComparable<RecordData>
{
    public PilotData Pilot;
    public string AicraftName;
    public int Score;
    public string Difficulty;
    public int LevelCompleted;
    public DateAndTime Date;

    public int CompareTo(RecordData other)
    {
        return other.Score.CompareTo(Score);
    }
}

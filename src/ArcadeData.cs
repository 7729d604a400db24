/*
 * Serializable state of an arcade run: level, difficulty, scores and aircraft.
 */
using static GameCore;
using System;

[Serializable]
public class ArcadeData
{
    public int CurrentLevel;
    public int Difficulty;
    public int TotalScore;
    public int LevelScore;
    public AircraftSaveData Aircraft;
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Layout and rewards for one stage: starting view and speed, music, bonuses, rewards and the
/// ordered waves.
/// </summary>
[CreateAssetMenu(menuName = "ScriptableObjects/LevelStats")]
public class LevelStats : ScriptableObject
{
    #region Serialized Fields

    public string StageName;

    public ViewData StartingView;
    public int StartingSpeed;
    public StageEnvironment Environment;
    public AudioClipData BackgroundMusic;

    public int NoRetryBonus;
    public int NoDamageBonus;
    public List<StageReward> Rewards;

    public StageEvent[] Waves;
    /// <summary>
    /// A new Guid is generated when the asset is created, then kept by serialization; save data
    /// matches stages by this ID.
    /// </summary>
    public string StageID = Guid.NewGuid().ToString();

    #endregion
}

// This is a class instead of a struct because it is easier to deal with lists
[Serializable]
public class StageReward
{
    public RankData Rank;
    public int MinimumScore;
    public AircraftPartData AircraftPart;
    public int Score;
    public int AircraftSlot;
    public LevelStats Stage;
}

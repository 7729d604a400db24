/*
 * Holds the state of one run: the stage sequence, difficulty, player aircraft, credits and scores.
 * InitializeRun resets the run and marks it valid. During a stage, AlterScore feeds StageScore and
 * the multiplier gauge. SetNextStage then advances the index, adds StageScore to the cumulative
 * and spendable totals and deducts the credits used, and ResetStageValues clears the per-stage
 * values.
 */
using static GameCore;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/RunData")]
public class RunData : ScriptableObject
{
    #region Enums

    /// <summary>
    /// Selects how AlterScore scales a change: by a difficulty setting, and for OtherDamaged and
    /// Death also by the multiplier.
    /// </summary>
    public enum AlterationCause { PlayerDamaged, OtherDamaged, Death }
    public enum RunModes { Tutorial, Arcade, Adventure }
    public enum RunStatus { Completed, Aborted }

    #endregion

    #region Serialized Fields

    [SerializeField]
    protected float cumulativeScore;
    [SerializeField]
    protected float availableScore;
    /// <summary>
    /// AlterMultiplier keeps this between 0 and 1099; each full 100 points raises the multiplier
    /// level by one.
    /// </summary>
    [SerializeField]
    protected float multiplierGauge;
    [SerializeField]
    protected int remainingCredits;
    [SerializeField]
    protected AircraftSaveData playerAircraft;
    [SerializeField]
    protected RunModes runMode;
    [SerializeField]
    protected GameDifficulty difficulty;
    [SerializeField]
    protected int currentStageIndex;

    #endregion

    #region Fields and Properties

    public bool IsValid;

    public float CumulativeScore { get { return cumulativeScore; } protected set { cumulativeScore = value; } }
    public float AvailableScore { get { return availableScore; } protected set { availableScore = value; } }
    public float MultiplierGauge { get { return multiplierGauge; } protected set { multiplierGauge = value; } }
    public int RemainingCredits { get { return remainingCredits; } protected set { remainingCredits = value; } }
    public AircraftSaveData PlayerAircraft { get { return playerAircraft; } protected set { playerAircraft = value; } }
    public RunModes RunMode { get { return runMode; } protected set { runMode = value; } }
    public GameDifficulty Difficulty { get { return difficulty; } protected set { difficulty = value; } }
    public Scenes ParentScene { get; protected set; }

    /// <summary>
    /// The index of the current stage being played, with 0 being the first.
    /// </summary>
    public int CurrentStageIndex { get { return currentStageIndex; } protected set { currentStageIndex = value; } }
    /// <summary>
    /// Checks if the current stage is the last in the sequence.
    /// </summary>
    public bool IsLastStage { get { return Stages != null && CurrentStageIndex == Stages.Count - 1; } }

    /// <summary>
    /// The level of the score multiplier.
    /// </summary>
    public int MultiplierLevel { get { return (int)(MultiplierGauge / 100) + 1; } }
    /// <summary>
    /// The value of the score multiplier.
    /// </summary>
    public float MultiplierValue { get { return 1f + (MultiplierLevel - 1) * 0.1f; } }

    /// <summary>
    /// The score earned in the current stage. Cannot be a negative value.
    /// </summary>
    public float StageScore { get { return stageScore; } set { stageScore = value; if (stageScore < 0) stageScore = 0; } }

    /// <summary>
    /// Has no SerializeField, so unlike the fields above it is not saved with the asset.
    /// </summary>
    private float stageScore;

    /// <summary>
    /// Credits used in the current stage; SetNextStage subtracts them from RemainingCredits and
    /// ResetStageValues sets them to zero.
    /// </summary>
    public int UsedCredits;

    #endregion

    #region Collections

    /// <summary>
    /// Null until InitializeRun assigns it, which is why IsLastStage and GetCurrentStage check for
    /// null.
    /// </summary>
    [SerializeField]
    protected List<LevelStats> Stages;

    #endregion

    #region Methods

    /// <summary>
    /// Tutorial runs keep the default of 3 starting credits, while arcade and adventure runs take
    /// theirs from the difficulty.
    /// </summary>
    public void InitializeRun(List<LevelStats> stages, GameDifficulty difficulty, AircraftSaveData playerAircraft, RunModes runMode, Scenes parentSceneIndex)
    {
        var startingCredits = 3;

        if (runMode == RunModes.Arcade)
            startingCredits = difficulty.StartingCreditsArcade;
        else if (runMode == RunModes.Adventure)
            startingCredits = difficulty.StartingCreditsAdventure;

        Stages = stages;
        CurrentStageIndex = 0;
        Difficulty = difficulty;
        PlayerAircraft = playerAircraft;
        CumulativeScore = 0f;
        AvailableScore = 0f;
        StageScore = 0f;
        RemainingCredits = startingCredits;
        UsedCredits = 0;
        RunMode = runMode;
        ParentScene = parentSceneIndex;

        IsValid = true;
    }

    /// <summary>
    /// Returns null when the stages are unset or the index is out of range.
    /// </summary>
    public LevelStats GetCurrentStage()
    {
        if (Stages != null && CurrentStageIndex >= 0 && CurrentStageIndex < Stages.Count)
            return Stages[CurrentStageIndex];

        return null;
    }
    /// <summary>
    /// On the last stage the index stays where it is, but the score is still added. StageScore and
    /// UsedCredits are not cleared here, so ResetStageValues must run before the next stage or they
    /// are counted again.
    /// </summary>
    public void SetNextStage()
    {
        if (CurrentStageIndex < Stages.Count - 1)
            CurrentStageIndex++;

        AvailableScore += StageScore;
        CumulativeScore += StageScore;

        RemainingCredits -= UsedCredits;
    }
    public void ResetStageValues()
    {
        MultiplierGauge = 0;
        StageScore = 0;
        UsedCredits = 0;
    }
    public void ResetData()
    {
    }

    /// <summary>
    /// To alter the score.
    /// </summary>
    /// <param name="value">The value to add or remove.</param>
    public void AlterScore(float value, AlterationCause alterationCause)
    {
        // Example: with EnemyHealthMultiplier 2 and a gauge of 250 (level 3, value 1.2), an
        // OtherDamaged value of 100 becomes 100 / 2 * 1.2 = 60. PlayerDamaged values are scaled
        // only by ScoreMalusMultiplier, and Death values only by the multiplier.
        if (alterationCause == AlterationCause.OtherDamaged)
            value /= Difficulty.EnemyHealthMultiplier;
        else if (alterationCause == AlterationCause.PlayerDamaged)
            value *= Difficulty.ScoreMalusMultiplier;


        if (alterationCause == AlterationCause.OtherDamaged || alterationCause == AlterationCause.Death)
            value *= MultiplierValue;

        // StageScore stops at 0, but the gauge still gets the full scaled value, so losses drain
        // it even when the score is zero.
        StageScore += value;
        AlterMultiplier(value);
    }
    /// <summary>
    /// To alter the score multiplier.
    /// </summary>
    /// <param name="value">The value to add or remove.</param>
    public void AlterMultiplier(float value)
    {
        // Gains are divided by the level and losses multiplied by (level + 3) / 2, so the gauge
        // fills more slowly and drains faster as it rises. At level 3, +60 adds 6 / 3 = 2, and -60
        // removes 6 * 3 = 18.
        var valueToAdd = (value * 0.1f);

        if (value > 0)
            valueToAdd /= MultiplierLevel;
        else
            valueToAdd *= ((MultiplierLevel + 3) / 2f);

        MultiplierGauge += valueToAdd;

        // The cap of 1099 limits the level to (int)(1099 / 100) + 1 = 11, which gives a multiplier
        // value of 2.0.
        if (MultiplierGauge < 0)
            MultiplierGauge = 0;
        else if (MultiplierGauge > 1099f)
        {
            MultiplierGauge = 1099f;
        }
    }
    public void SpendAvailableScore(int value)
    {
        AvailableScore -= value;
    }

    #endregion
}

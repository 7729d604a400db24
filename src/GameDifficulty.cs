/*
 * Editor asset with one difficulty's settings: starting credits for each mode, and the multipliers
 * that RunData.AlterScore applies to enemy-damage and player-damage score.
 */
using UnityEngine;
using UnityEngine.Localization;

[CreateAssetMenu(menuName = "ScriptableObjects/GameDifficulty")]
public class GameDifficulty : ScriptableObject
{
    #region Serialized Fields

    [SerializeField] protected string id;
    public string ID { get { return id; } }
    public int StartingCreditsArcade;
    public int StartingCreditsAdventure;
    public float EnemyHealthMultiplier;
    public float ScoreMalusMultiplier;
    public float ScoreConversionRate;
    public LocalizedString Name;

    #endregion
}

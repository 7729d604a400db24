/*
 * Asset bundling the stage, aircraft and difficulty used for the tutorial.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/Tutorial")]
public class Tutorial : ScriptableObject
{
    #region Serialized Fields

    public LevelStats TutorialLevel;
    public AircraftData TutorialAircraft;
    public GameDifficulty Difficulty;

    #endregion
}

/*
 * Asset listing the available difficulties, with SelectedIndex marking the chosen entry.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/GameDifficultyList")]
public class GameDifficultyList : ScriptableObject
{
    #region Serialized Fields

    public List<GameDifficulty> List;
    public int SelectedIndex;

    #endregion
}

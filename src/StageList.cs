/*
 * Asset holding an ordered list of stages, each a LevelStats asset.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/StageList")]
public class StageList : ScriptableObject
{
    #region Serialized Fields

    public List<LevelStats> List;

    #endregion
}

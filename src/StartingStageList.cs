/*
 * Asset holding the list of pairings of a family with its starting stage.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/StartingStageList")]
public class StartingStageList : ScriptableObject
{
    #region Serialized Fields

    public List<StartingStage> List;

    #endregion
}

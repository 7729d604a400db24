/*
 * Asset holding one rank label as a string; StageReward uses it to tag a reward tier.
 */
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "ScriptableObjects/RankData")]
public class RankData : ScriptableObject
{
    #region Serialized Fields

    [SerializeField]
    private string rank;

    #endregion

    #region Properties

    public string Rank { get { return rank; } private set { rank = value; } }

    #endregion
}

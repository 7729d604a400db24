/*
 * Asset pairing a ship family with the stage where that family starts; both are set in the editor
 * and can be changed only from inside the class.
 */
using static GameCore;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/StartingStage")]
public class StartingStage : ScriptableObject
{
    #region Serialized Fields

    [SerializeField]
    private ShipFamily family;
    [SerializeField]
    private LevelStats stage;

    #endregion

    #region Properties

    public ShipFamily Family { get { return family; } private set { family = value; } }
    public LevelStats Stage { get { return stage; } private set { stage = value; } }

    #endregion
}

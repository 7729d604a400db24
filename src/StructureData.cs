/*
 * EntityData asset for a structure that holds its GameObject; unlike PickUpData, its setter does
 * not check the object's components.
 */
using static GameCore;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ScriptableObjects/StructureData")]
public class StructureData : EntityData
{
    #region Serialized Fields

    [SerializeField]
    protected GameObject gameObject;

    #endregion

    #region Properties

    public GameObject GameObject { get { return gameObject; } protected set { gameObject = value; } }

    #endregion
}

/*
 * ScriptableObject that wraps one GameCore.EquipmentSlot value set in the editor, so a slot can be
 * referenced as an asset.
 */
using static GameCore;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/Utility/EquipmentSlot")]
public class EquipmentSlot : ScriptableObject
{
    #region Serialized Fields

    [SerializeField]
    private GameCore.EquipmentSlot equipSlot;

    #endregion

    #region Properties

    public GameCore.EquipmentSlot EquipSlot { get { return equipSlot; } }

    #endregion
}

/*
 * Asset holding the list of ship families, made from the Resources create menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Resources/ShipFamilyList")]
public class ShipFamilyList : ScriptableObject
{
    #region Serialized Fields

    public List<ShipFamily> List;

    #endregion
}

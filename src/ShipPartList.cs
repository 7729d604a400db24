/*
 * Asset holding a list of aircraft part data assets.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Resources/ShipPartList")]
public class ShipPartList : ScriptableObject
{
    #region Serialized Fields

    public List<AircraftPartData> PartList;

    #endregion
}

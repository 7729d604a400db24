/*
 * Asset holding an editable array of aircraft data entries.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/AircraftDataList")]
public class AircraftDataList : ScriptableObject
{
    public AircraftData[] Aircrafts;
}

/*
 * A weapon part asset that adds one thing to AircraftWeaponData: an animation parameter name,
 * settable through its public property.
 */
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(menuName = "ScriptableObjects/Aircrafts/WeaponData_Mecha")]
public class MechaWeaponData : AircraftWeaponData
{
    #region Fields
    [SerializeField, ShowIf("@1 != 0"), BoxGroup("Parameters")]
    string animationParameterName;
    #endregion

    #region Properties
    public string AnimationParameterName { get { return animationParameterName; } set { animationParameterName = value; } }
    #endregion
}

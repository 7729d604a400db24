using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(menuName = "ScriptableObjects/Aircrafts/WingsData")]
public class AircraftWingsData : AircraftPartData
{
    #region Fields
    // Equipment data fields
    [SerializeField, HorizontalGroup()]
    FloatParameter movementSpeed;
    [SerializeField, HorizontalGroup()]
    FloatParameter evasionCooldown;
    [SerializeField, HorizontalGroup()]
    FloatParameter evasionInvincibilityTime;
    [SerializeField, HorizontalGroup()]
    FloatParameter evasionSpeedMultiplier;
    #endregion

    #region Privates
    // Returns true for the model being compatible with this component
    protected override void SetGameObject(GameObject newGameObject)
    {
        if (newGameObject == gameObject)
            return;

        // Unlike shields, the Wings component has to be on the prefab root itself.
        bool isCorrectType = (newGameObject == null) || newGameObject.GetComponent<AircraftWings>();
        if (isCorrectType)
            gameObject = newGameObject;
    }
    #endregion

    #region ParameterFunctions
    // Helper functions for min and max values
    public float MovementSpeed(int level) { return Mathf.Clamp(movementSpeed.ValueAtLevel(level), GameCore.MinMovementSpeed, GameCore.MaxMovementSpeed); } // 20=Min, 65=Max
    public float EvasionCooldown(int level) { return Mathf.Clamp(evasionCooldown.ValueAtLevel(level), GameCore.MinEvasionCooldown, GameCore.MaxEvasionCooldown); } // 1=Min, 2=Max
    public float EvasionInvincibilityTime(int level) { return Mathf.Clamp(evasionInvincibilityTime.ValueAtLevel(level), GameCore.MinEvasionInvincibility, GameCore.MaxEvasionInvincibility); } // 0.5=Min, 1=Max
    public float EvasionSpeedMultiplier(int level) { return Mathf.Clamp(evasionSpeedMultiplier.ValueAtLevel(level), GameCore.MinEvasionSpeedMultiplier, GameCore.MaxEvasionSpeedMultiplier); } // 1=Min, 3=Max

    // Evasion is a function of:
    // 1) Player Speed (20 to 65 m/s) +[1.2, 3.2]
    // 2) Invencibility time (0.5 to 1 s) [-1, -2]
    // 3) Child speed multiplier  (1 to 3) [1, 3]
    // 4) Cooldown (1 - 2 s) [-1, -2]
    public float Evasion(int level) { return EvasionInvincibilityTime(level) +  EvasionSpeedMultiplier(level) * (MovementSpeed(level)*0.01f)  - EvasionCooldown(level); } // -1.3 to +4.2
    #endregion
}

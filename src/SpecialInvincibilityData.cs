/*
 * Special action asset giving a material plus a per-level duration and integer heal value, each
 * clamped to GameCore bounds.
 */
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "ScriptableObjects/Aircrafts/SpecialInvincibilityData")]
public class SpecialInvincibilityData : SpecialActionData
{
    [SerializeField]
    private Material specialMaterial;
    [SerializeField]
    private FloatParameter duration;
    [SerializeField]
    private IntParameter healValue;

    
    public Material SpecialMaterial
    {
        get => specialMaterial;
        private set => specialMaterial = value;
    }

    /// <summary>
    /// Keeps the old object unless the new one is null or has a SpecialInvincibility component on
    /// itself; assigning the same object returns at once.
    /// </summary>
    protected override void SetGameObject(GameObject newGameObject)
    {
        if (gameObject == newGameObject)
            return;

        if (newGameObject == null || newGameObject.GetComponent<SpecialInvincibility>())
            gameObject = newGameObject;
    }
    public float Duration(int level) => Mathf.Clamp(duration.ValueAtLevel(level), GameCore.MinSpecialInvincibilityDuration, GameCore.MaxSpecialInvincibilityDuration);
    /// <summary>
    /// HealValue stays an integer through the int overload of Mathf.Clamp.
    /// </summary>
    public int HealValue(int level) => Mathf.Clamp(healValue.ValueAtLevel(level), GameCore.MinSpecialInvincibilityHealValue, GameCore.MaxSpecialInvincibilityHealValue);
}

/*
 * Special action asset wrapping a single modifier effect asset. It adds no level-dependent values
 * of its own, and its game object must carry a SpecialPowerUp component.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(menuName = "ScriptableObjects/Aircrafts/SpecialPowerUpData")]
public class SpecialPowerUpData : SpecialActionData
{
    [SerializeField]
    private ModifierEffectData effect;

    public ModifierEffectData Effect
    {
        get => effect;
        private set => effect = value;
    }

    protected override void SetGameObject(GameObject newGameObject)
    {
        if (gameObject == newGameObject)
            return;

        if (newGameObject == null || newGameObject.GetComponent<SpecialPowerUp>())
            gameObject = newGameObject;
    }

}

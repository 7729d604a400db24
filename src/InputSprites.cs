/*
 * Asset holding the TextMeshPro sprite assets for keyboard and gamepad prompts.
 */
using TMPro;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/InputSprites")]
public class InputSprites : ScriptableObject
{
    #region Serialized Fields

    public TMP_SpriteAsset keyboardSpriteAssets;
    public TMP_SpriteAsset gamepadSpriteAssets;

    #endregion
}

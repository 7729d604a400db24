/*
 * Asset pairing an integer ID with an icon sprite.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/Avatar")]
public class Avatar : ScriptableObject
{
    public int ID;
    public Sprite Icon;
}

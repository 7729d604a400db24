/*
 * Holds avatars and looks one up by ID; Find returns the first match, or null if none matches.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/AvatarList")]
public class AvatarList : ScriptableObject
{
    public List<Avatar> Avatars = new List<Avatar>();

    public Avatar GetAvatarByID(int id)
    {
        return Avatars.Find(x => x.ID == id);
    }
}

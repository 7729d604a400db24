/*
 * Empty abstract ScriptableObject base shared by the destroyable entity data assets.
 */
using UnityEngine;
using UnityEngine.Serialization;

public abstract class EntityData : ScriptableObject
{
}

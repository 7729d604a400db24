/*
 * Effect asset that, once its guards pass, adds a DestroyEffect on a new child object of the root
 * and activates it. It returns null for a null root, an effect from this asset already present,
 * any opposing-element effect, or a root lacking the component its TargetType demands.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(menuName = "ScriptableObjects/Effects/DestroyEffectData")]
public class DestroyEffectData : BaseEffectData
{
    public enum TargetTypes { Aircraft, Obstacle, Projectile }

    [SerializeField]
    protected TargetTypes targetType;

    public TargetTypes TargetType { get => targetType; protected set => targetType = value; }

    public override BaseEffect Instantiate(GameObject root, int level, GameCore.Faction faction)
    {
        if (root == null)
            return null;

        var target = root.GetComponent<AircraftBody>();
        var obstacle = root.GetComponent<Obstacle>();
        var projectile = root.GetComponent<Projectile>();

        // Unlike the health effect, an existing duplicate is left untouched rather than restarted.
        if (SameEffectActive<DestroyEffect>(root, out DestroyEffect duplicate))
            return null;

        if (OppositeElementEffectsActive(root))
            return null;

        // Target components are looked up on root itself, not on its children.
        if (targetType == TargetTypes.Aircraft && target == null)
            return null;
        if (targetType == TargetTypes.Obstacle && obstacle == null)
            return null;
        if (targetType == TargetTypes.Projectile && projectile == null)
            return null;

        var effectObject = new GameObject(name);
        effectObject.transform.SetParent(root.transform, false);

        var effect = effectObject.AddComponent<DestroyEffect>();
        effect.Data= this;
        effect.Level = level;
        effect.Activate();

        return effect;
    }
}

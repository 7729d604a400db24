/*
 * Effect asset that adds a HealthAlterEffect carrying level and faction to a child of the root. It
 * also supplies that effect's per-level count, amount and interval, each clamped to GameCore
 * bounds.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(menuName = "ScriptableObjects/Effects/HealthAlterEffectData")]
public class HealthAlterEffectData : BaseEffectData
{
    [SerializeField]
    private IntParameter times;
    [SerializeField]
    private FloatParameter healthAlteration;
    [SerializeField]
    private FloatParameter interval;

    public override BaseEffect Instantiate(GameObject root, int level, GameCore.Faction faction)
    {
        HealthAlterEffect duplicate = null;

        if (root == null)
            return null;

        // A live effect from this asset is restarted at the new level instead of stacking a second
        // one. Null is returned here too, so callers get the same result as for a refusal.
        if (SameEffectActive<HealthAlterEffect>(root, out duplicate))
        {
            Debug.Log("Same Effect already active!");
            duplicate.Restart(level);

            return null;
        }

        if (OppositeElementEffectsActive(root))
            return null;

        var effectObject = new GameObject(name);
        // Parenting with worldPositionStays false places the effect object at the root's local
        // origin.
        effectObject.transform.SetParent(root.transform, false);

        var effect = effectObject.AddComponent<HealthAlterEffect>();
        effect.Data = this;
        effect.Level = level;
        effect.Faction = faction;
        effect.Activate();

        return effect;
    }

    public int Times(int level) => Mathf.Clamp(times.ValueAtLevel(level), GameCore.MinHealthAlterEffectTimes, GameCore.MaxHealthAlterEffectTimes);
    public float HealthAlteration(int level) => Mathf.Clamp(healthAlteration.ValueAtLevel(level),GameCore.MinHealthAlterEffectAlteration, GameCore.MaxHealthAlterEffectAlteration);
    public float Interval(int level) => Mathf.Clamp(interval.ValueAtLevel(level), GameCore.MinHealthAlterEffectInterval, GameCore.MaxHealthAlterEffectInterval);
}

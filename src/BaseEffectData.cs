/*
 * Base for effect assets that add effect components to a target object. Subclasses implement
 * Instantiate and call the two guard helpers first. SameEffectActive finds a live effect built
 * from this same asset by comparing IDs. OppositeElementEffectsActive disables Fire or Ice effects
 * opposite to this one and reports whether it found any. IDs come from GenerateID, so each asset
 * needs one generated for duplicate checks to tell assets apart.
 */
using UnityEngine;
using UnityEngine.Localization;

public abstract class BaseEffectData : ScriptableObject
{
    [SerializeField, HideInInspector]
    protected string id;

    [SerializeField, HideInInspector]
    protected GameObject particles;

    public enum Elements { None, Fire, Ice }
    [SerializeField, HideInInspector]
    protected Elements element;

    [SerializeField]
    protected LocalizedString effectName;

    /// <summary>
    /// The implementations shown return the new effect, or null when they do not add one.
    /// </summary>
    public abstract BaseEffect Instantiate(GameObject root, int level, GameCore.Faction faction);

    public string ID { get => id; }
    public GameObject Particles { get => particles; set => SetParticles(value); }
    public Elements Element { get => element; set => element = value; }
    public LocalizedString EffectName { get => effectName; set => effectName = value; }

    /// <summary>
    /// Sets a new random GUID string as the ID that SameEffectActive compares against each effect's
    /// Data.ID.
    /// </summary>
    public void GenerateID() => id = System.Guid.NewGuid().ToString();

    /// <summary>
    /// The assignment is ignored unless the new object is null or has a ParticleSystem on itself or
    /// a child, so a wrong prefab leaves the old value in place.
    /// </summary>
    protected void SetParticles(GameObject newGameObject)
    {
        if (newGameObject == particles)
            return;

        if (newGameObject == null || newGameObject.GetComponentInChildren<ParticleSystem>())
            particles = newGameObject;
    }

    /// <summary>
    /// Scans root and all its children for components of type T and stops at the first whose
    /// Data.ID equals this asset's ID, returning it through duplicate. Only HealthAlterEffect,
    /// ModifierEffect and DestroyEffect are compared; for any other T nothing matches, the result
    /// is false and duplicate stays null.
    /// </summary>
    protected bool SameEffectActive<T>(GameObject root, out T duplicate) where T : BaseEffect
    {
        T[] effects = root.transform.GetComponentsInChildren<T>();

        bool effectFound = false;

        int i = 0;
        duplicate = null;

        while (!effectFound && i < effects.Length)
        {
            T effect = effects[i];
            
            // Destroyed Unity components compare equal to null, so such entries are skipped.
            if (effect == null)
            {
                i++;
                continue;
            }

            if (typeof(T) == typeof(HealthAlterEffect))
                effectFound = (effect as HealthAlterEffect).Data.ID == ID;
            else if (typeof(T) == typeof(ModifierEffect))
                effectFound = (effect as ModifierEffect).Data.ID == ID;
            else if (typeof(T) == typeof(DestroyEffect))
                effectFound = (effect as DestroyEffect).Data.ID == ID;


            if (effectFound)
                duplicate = effect;

            i++;
        }


        return effectFound;
    }

    /// <summary>
    /// For a Fire or Ice asset, this collects every HealthAlterEffect or ModifierEffect under root
    /// with the opposite element, disables them and returns true. With Element None, or with no
    /// opposing effect, it changes nothing and returns false. Example: a Fire asset applied to a
    /// root carrying an Ice health effect disables that effect, and the subclasses shown then add
    /// no new effect, so both are cancelled.
    /// </summary>
    protected bool OppositeElementEffectsActive(GameObject root)
    {
        if(Element != Elements.None)
        {
            BaseEffect[] activeEffects = root.transform.GetComponentsInChildren<BaseEffect>();
            var effectsToFreeze = new System.Collections.Generic.List<BaseEffect>();

            for (int i = 0; i < activeEffects.Length; i++)
            {
                BaseEffect effect = activeEffects[i];

                if (effect == null)
                    continue;

                var healthAlterEffect = effect as HealthAlterEffect;
                var modifierEffect = effect as ModifierEffect;

                // Other effect kinds, such as DestroyEffect, are never checked for element here.
                if (healthAlterEffect != null)
                {
                    if(Element == Elements.Fire && healthAlterEffect.Data.Element == Elements.Ice)
                    {
                        effectsToFreeze.Add(effect);
                    }
                    else if (Element == Elements.Ice && healthAlterEffect.Data.Element == Elements.Fire)
                    {
                        effectsToFreeze.Add(effect);
                    }
                }
                else if (modifierEffect != null)
                {
                    if (Element == Elements.Fire && modifierEffect.Data.Element == Elements.Ice)
                    {
                        effectsToFreeze.Add(effect);
                    }
                    else if (Element == Elements.Ice && modifierEffect.Data.Element == Elements.Fire)
                    {
                        effectsToFreeze.Add(effect);
                    }
                }
            }

            if (effectsToFreeze.Count > 0)
            {
                for (int j = 0; j < effectsToFreeze.Count; j++)
                {
                    if (effectsToFreeze[j] != null)
                    {
                        effectsToFreeze[j].enabled = false;
                    }
                }
                return true;
            }
        }
        return false;
    }
}

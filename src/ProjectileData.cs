/*
 * Aircraft part asset describing a projectile. Its flags and effect references are fixed per
 * asset. Its level-dependent numbers are read through methods that clamp the configured value for
 * a given level to GameCore minimum and maximum bounds. Its game object may only be one carrying a
 * Projectile component.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/Aircrafts/ProjectileData")]
public class ProjectileData : AircraftPartData
{
    [SerializeField]
    private bool isFixed;

    [SerializeField]
    private bool isPersistent;

    [SerializeField]
    private bool isExtendable;

    [SerializeField]
    private bool piercing;

    [SerializeField]
    private bool ignoreResistance;

    /// <summary>
    /// Typed as the base effect asset, so any subclass, such as a health or destroy effect, can be
    /// assigned.
    /// </summary>
    [SerializeField]
    private BaseEffectData selfEffect;

    [SerializeField]
    private BaseEffectData targetEffect;

    public enum ValidTargetType { AnyButProjectile, Projectile }

    [SerializeField]
    private ValidTargetType targetType;

    /// <summary>
    /// Plain per-asset value with no level scaling or clamping, unlike the FloatParameter fields
    /// below.
    /// </summary>
    [SerializeField]
    private float damageInterval;

    /// <summary>
    /// Each FloatParameter is read for a level with ValueAtLevel by the matching method at the end
    /// of the class, which clamps the result.
    /// </summary>
    [SerializeField]
    private FloatParameter selfEffectChance;
    [SerializeField]
    private FloatParameter targetEffectChance;
    [SerializeField]
    private FloatParameter damage;
    [SerializeField]
    private FloatParameter scaleMultiplier;
    [SerializeField]
    private FloatParameter speed;

    [SerializeField]
    private FloatParameter duration;
    [SerializeField]
    private FloatParameter range;
    [SerializeField]
    private FloatParameter explosionTime;
    [SerializeField]
    private FloatParameter explosionScaleMultiplier;

    [SerializeField]
    private FloatParameter findRange;
    [SerializeField]
    private FloatParameter rotationSpeed;

    /// <summary>
    /// Outside this class the flags and references are read-only.
    /// </summary>
    public bool IsFixed
    {
        get => isFixed;
        private set => isFixed = value;
    }

    public bool IsPersistent
    {
        get => isPersistent;
        private set => isPersistent = value;
    }

    public bool IsExtendable
    {
        get => isExtendable;
        private set => isExtendable = value;
    }

    public bool Piercing
    {
        get => piercing;
        private set => piercing = value;
    }

    public bool IgnoreResistance
    {
        get => ignoreResistance;
        private set => ignoreResistance = value;
    }

    public BaseEffectData SelfEffect
    {
        get => selfEffect;
        private set => selfEffect = value;
    }

    public BaseEffectData TargetEffect
    {
        get => targetEffect;
        private set => targetEffect = value;
    }

    public ValidTargetType TargetType
    {
        get => targetType;
        private set => targetType = value;
    }

    public float DamageInterval
    {
        get => damageInterval;
        private set => damageInterval = value;
    }


    /// <summary>
    /// Rejects any object other than null or one with a Projectile component on the object itself,
    /// not its children, and keeps the previous value; reassigning the same object returns early.
    /// </summary>
    protected override void SetGameObject(GameObject newGameObject)
    {
        if (newGameObject == gameObject)
            return;

        if (newGameObject == null || newGameObject.GetComponent<Projectile>())
            gameObject = newGameObject;
    }
    /// <summary>
    /// Clamping example shared by these accessors: if the configured value at some level exceeds
    /// MaxEffectChance, the result is MaxEffectChance, and a value below MinEffectChance becomes
    /// that minimum.
    /// </summary>
    public float SelfEffectChance(int level) => Mathf.Clamp(selfEffectChance.ValueAtLevel(level), GameCore.MinEffectChance, GameCore.MaxEffectChance);
    public float TargetEffectChance(int level) => Mathf.Clamp(targetEffectChance.ValueAtLevel(level), GameCore.MinEffectChance, GameCore.MaxEffectChance);
    public float Damage(int level) => Mathf.Clamp(damage.ValueAtLevel(level), GameCore.MinProjectileDamage, GameCore.MaxProjectileDamage);
    public float ScaleMultiplier(int level) => Mathf.Clamp(scaleMultiplier.ValueAtLevel(level), GameCore.MinProjectileScaleMultiplier, GameCore.MaxProjectileScaleMultiplier);
    public float Speed(int level) => Mathf.Clamp(speed.ValueAtLevel(level), GameCore.MinProjectileSpeed, GameCore.MaxProjectileSpeed);
    public float Duration(int level) => Mathf.Clamp(duration.ValueAtLevel(level), GameCore.MinProjectileDuration, GameCore.MaxProjectileDuration);
    public float Range(int level) => Mathf.Clamp(range.ValueAtLevel(level), GameCore.MinProjectileRange, GameCore.MaxProjectileRange);
    public float ExplosionTime(int level) => Mathf.Clamp(explosionTime.ValueAtLevel(level), GameCore.MinProjectileExplosionTime, GameCore.MaxProjectileExplosionTime);
    public float ExplosionScale(int level) => Mathf.Clamp(explosionScaleMultiplier.ValueAtLevel(level), GameCore.MinProjectileExplosionScale, GameCore.MaxProjectileExplosionScale);
    public float FindRange(int level) => Mathf.Clamp(findRange.ValueAtLevel(level), GameCore.MinProjectileFindRange, GameCore.MaxProjectileFindRange);
    public float RotationSpeed(int level) => Mathf.Clamp(rotationSpeed.ValueAtLevel(level), GameCore.MinProjectileRotationSpeed, GameCore.MaxProjectileRotationSpeed);
}

/*
 * Computes an aircraft's effective stats, builds its part hierarchy from prefabs and handles its
 * death. Each stat starts from a per-level value in Data's part data, where the level is the data
 * level plus a modifier field. The value is then scaled by a multiplier or shifted by a modifier,
 * and falls back to a GameCore minimum when Data or the part is null. CreateAircraft builds the
 * body first, because every later part mounts into a container found on the spawned AircraftBody.
 * Start and OnDestroy subscribe and unsubscribe the rebuild handlers on Data, and SetHealth
 * connects Die to the Health component's Dead event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.VisualScripting;
using UnityEngine;

public class Aircraft : MonoBehaviour
{
    public delegate void InputHandlerDelegate(InputHandler inputHandler);
    public event InputHandlerDelegate InputHandlerChanged; 
    public delegate void WeaponAmountDelegate(int weaponAmount);
    /// <summary>
    /// The two weapon-amount events are raised only by the BodyLevelModifier setter, which passes
    /// the amounts recomputed from the new body level.
    /// </summary>
    public event WeaponAmountDelegate PrimaryWeaponsAmountChanged;
    public event WeaponAmountDelegate SecondaryWeaponsAmountChanged;
    /// <summary>
    /// Raised only by the MovementSpeedMultiplier setter; changing IsEvading, IsShielding or the
    /// part data does not raise it, even though MovementSpeed reads them.
    /// </summary>
    public event Action MovementSpeedChanged;

    public AircraftData Data;
    private InputHandler inputHandlerInstance;
    /// <summary>
    /// Serialized backing field; writing it directly, as the inspector does, skips the
    /// weapon-amount events that the BodyLevelModifier property raises.
    /// </summary>
    [SerializeField] private int bodyLevelModifier = 0;
    /// <summary>
    /// Level modifiers are added to the data level, e.g. Data.WingsLevel 2 with WingsLevelModifier
    /// 1 gives WingsLevel 3 for every wings lookup.
    /// </summary>
    public int WingsLevelModifier = 0;
    public int PrimaryWeaponLevelModifier = 0;
    public int SecondaryWeaponLevelModifier = 0;
    public int ShieldLevelModifier = 0;
    public int SpecialActionLevelModifier = 0;

    /// <summary>
    /// Added to the body's damage reduction rather than multiplied, so 0 leaves it unchanged.
    /// </summary>
    public float DamageReductionModifier = 0;
    /// <summary>
    /// Multipliers start at 1 so that an unmodified aircraft keeps its data values.
    /// </summary>
    public float TotalHealthMultiplier = 1;
    /// <summary>
    /// Backing field for MovementSpeedMultiplier; assigning it directly does not raise
    /// MovementSpeedChanged.
    /// </summary>
    [SerializeField] private float movementSpeedMultiplier = 1;
    public float EvasionInvincibilityTimeMultiplier = 1;
    public float EvasionCooldownMultiplier = 1;
    /// <summary>
    /// Scales the wings' evasion speed multiplier itself, which MovementSpeed then applies while
    /// IsEvading is true.
    /// </summary>
    public float EvasionSpeedMultiplierMultiplier = 1;
    public float ShieldSizeMultiplier = 1;
    public float ShieldChargeRateMultiplier = 1;
    public float ShieldConsumeRateMultiplier = 1;
    public float ShieldCooldownMultiplier = 1;
    public float ShieldSpeedMultiplierMultiplier = 1;
    public float ShieldEffectChanceMultiplier = 1;
    public float WeaponsBulletsMultiplier = 1;
    public float WeaponsCooldownMultiplier = 1;
    public float WeaponsThresholdMultiplier = 1;
    /// <summary>
    /// Each Aircraft gets its own ProjectileModifiers instance from this initializer.
    /// </summary>
    public ProjectileModifiers ProjectilesModifiers = new();
    public float SpecialChargeRateMultiplier = 1;

    /// <summary>
    /// Assignment goes through SetInputHandler so that InputHandlerChanged fires.
    /// </summary>
    public InputHandler InputHandlerInstance
    {
        set => SetInputHandler(value);
        get => inputHandlerInstance;
    }

    /// <summary>
    /// Looked up with GetComponent on every read; with no FactionSelector the result is
    /// GameCore.Faction.None.
    /// </summary>
    public GameCore.Faction Faction => GetComponent<FactionSelector>()?.Faction ?? GameCore.Faction.None;

    /// <summary>
    /// With no Data the level is just the modifier, e.g. modifier 2 gives level 2.
    /// </summary>
    public int BodyLevel => (Data?.BodyLevel ?? 0) + BodyLevelModifier;

    public int BodyLevelModifier
    {
        get => bodyLevelModifier;
        // Raises both amount events on every assignment, even when the value is unchanged.
        set
        {
            bodyLevelModifier = value;
            PrimaryWeaponsAmountChanged?.Invoke(PrimaryWeaponsAmount);
            SecondaryWeaponsAmountChanged?.Invoke(SecondaryWeaponsAmount);
        }
    }

    public int WingsLevel => (Data?.WingsLevel ?? 0) + WingsLevelModifier;
    public int PrimaryWeaponLevel => (Data?.PrimaryWeaponLevel ?? 0) + PrimaryWeaponLevelModifier;
    public int SecondaryWeaponLevel => (Data?.SecondaryWeaponLevel ?? 0) + SecondaryWeaponLevelModifier;
    public int ShieldLevel => (Data?.ShieldLevel ?? 0) + ShieldLevelModifier;
    public int SpecialActionLevel => (Data?.SpecialActionLevel ?? 0) + SpecialActionLevelModifier;

    /// <summary>
    /// Example: Body.TotalHealth(level) of 100 with TotalHealthMultiplier 1.5 gives 150; without
    /// Data or Body, GameCore.MinTotalHealth is scaled by the multiplier instead.
    /// </summary>
    public float TotalHealth => (Data?.Body?.TotalHealth(BodyLevel) ?? GameCore.MinTotalHealth) * TotalHealthMultiplier;
    public float DamageReduction => (Data?.Body?.DamageReduction(BodyLevel) ?? GameCore.MinDamageReduction) + DamageReductionModifier;
    /// <summary>
    /// Weapon amounts depend only on BodyLevel and have no multiplier.
    /// </summary>
    public int PrimaryWeaponsAmount => Data?.Body?.PrimWpnAmount(BodyLevel) ?? GameCore.MinWeaponAmount;
    public int SecondaryWeaponsAmount => Data?.Body?.SecWpnAmount(BodyLevel) ?? GameCore.MinWeaponAmount;

    /// <summary>
    /// Example: wings speed 10 and MovementSpeedMultiplier 1.2 gives 12; while evading with
    /// EvasionSpeedMultiplier 2 it becomes 24, and also shielding with ShieldSpeedMultiplier 0.5
    /// brings it back to 12.
    /// </summary>
    public float MovementSpeed => (Data?.Wings?.MovementSpeed(WingsLevel) ?? GameCore.MinMovementSpeed) * MovementSpeedMultiplier 
                                                                                * (IsEvading ? EvasionSpeedMultiplier : 1)
                                                                                * (IsShielding ? ShieldSpeedMultiplier : 1);
    public float MovementSpeedMultiplier
    {
        get => movementSpeedMultiplier;
        set
        {
            movementSpeedMultiplier = value;
            MovementSpeedChanged?.Invoke();
        }
    }

    public float EvasionInvincibilityTime => (Data?.Wings?.EvasionInvincibilityTime(WingsLevel) ?? GameCore.MinEvasionInvincibility) * EvasionInvincibilityTimeMultiplier;
    public float EvasionCooldown => (Data?.Wings?.EvasionCooldown(WingsLevel) ?? GameCore.MinEvasionCooldown) * EvasionCooldownMultiplier;
    public float EvasionSpeedMultiplier => (Data?.Wings?.EvasionSpeedMultiplier(WingsLevel) ?? GameCore.MinEvasionSpeedMultiplier) * EvasionSpeedMultiplierMultiplier;

    public float ShieldSize => (Data?.Shield?.Size(ShieldLevel) ?? GameCore.MinShieldSize) * ShieldSizeMultiplier;
    /// <summary>
    /// Shield health, unlike the other shield values, has no multiplier.
    /// </summary>
    public float ShieldHealth => Data?.Shield?.Health(ShieldLevel) ?? GameCore.MinShieldHealth;
    public float ShieldChargeRate => (Data?.Shield?.ChargeRate(ShieldLevel) ?? GameCore.MinShieldChargeRate) * ShieldChargeRateMultiplier;
    public float ShieldConsumeRate => (Data?.Shield?.ConsumeRate(ShieldLevel) ?? GameCore.MinShieldConsumeRate) * ShieldConsumeRateMultiplier;
    public float ShieldCooldown => (Data?.Shield?.Cooldown(ShieldLevel) ?? GameCore.MinShieldCooldown) * ShieldCooldownMultiplier;
    public float ShieldSpeedMultiplier => (Data?.Shield?.SpeedMultiplier(ShieldLevel) ?? GameCore.MinShieldSpeedMultiplier) * ShieldSpeedMultiplierMultiplier;
    public float ShieldEffectChance => (Data?.Shield?.EffectChance(ShieldLevel) ?? GameCore.MinEffectChance) * ShieldEffectChanceMultiplier;
    /// <summary>
    /// Without a shield this is the first member of ShieldTypes.
    /// </summary>
    public AircraftShieldData.ShieldTypes ShieldType => Data?.Shield?.ShieldType ?? default;

    public BaseEffectData ShieldEffect => Data?.Shield?.Effect;

    public ProjectileData PrimaryWeaponProjectile => Data?.PrimaryWeapon?.Projectile;
    /// <summary>
    /// Falls back to 1 rather than to a GameCore minimum.
    /// </summary>
    public int PrimaryWeaponPoolFillSize => Data?.PrimaryWeapon?.PoolFillSize ?? 1;
    public bool PrimaryWeaponMustReload => Data?.PrimaryWeapon?.MustReload ?? false;
    public bool PrimaryWeaponFaceNearestEnemy => Data?.PrimaryWeapon?.FaceNearestEnemy ?? false;
    public bool PrimaryWeaponIsMelee => Data?.PrimaryWeapon?.IsMelee ?? false;
    /// <summary>
    /// Cooldown and reload extra time share WeaponsCooldownMultiplier, and the secondary weapon
    /// uses the same multiplier.
    /// </summary>
    public float PrimaryWeaponCooldown => (Data?.PrimaryWeapon?.Cooldown(PrimaryWeaponLevel) ?? GameCore.MinWeaponCooldown) * WeaponsCooldownMultiplier;
    public float PrimaryWeaponReloadExtraTime => (Data?.PrimaryWeapon?.ReloadExtraTime(PrimaryWeaponLevel) ?? GameCore.MinWeaponReloadTime) * WeaponsCooldownMultiplier;
    /// <summary>
    /// Scaled and then rounded with Mathf.RoundToInt, which rounds halves to even: 3 bullets times
    /// 1.5 gives 4.5, which becomes 4.
    /// </summary>
    public int PrimaryWeaponBullets => Mathf.RoundToInt((Data?.PrimaryWeapon?.Bullets(PrimaryWeaponLevel) ?? GameCore.MinWeaponBullets) * WeaponsBulletsMultiplier);
    public float PrimaryWeaponThreshold => (Data?.PrimaryWeapon?.Threshold(PrimaryWeaponLevel) ?? GameCore.MinWeaponThreshold) * WeaponsThresholdMultiplier;
    public bool PrimaryWeaponHasFixedThreshold => Data?.PrimaryWeapon?.IsThresholdFixed ?? false;

    /// <summary>
    /// The offset follows the weapon level only and has no multiplier.
    /// </summary>
    public float PrimaryWeaponOffset => Data?.PrimaryWeapon?.Offset(PrimaryWeaponLevel) ?? GameCore.MinWeaponOffset;

    /// <summary>
    /// The secondary weapon mirrors the primary, using SecondaryWeaponLevel and the same shared
    /// weapon multipliers.
    /// </summary>
    public ProjectileData SecondaryWeaponProjectile => Data?.SecondaryWeapon?.Projectile;
    public int SecondaryWeaponPoolFillSize => Data?.SecondaryWeapon?.PoolFillSize ?? 1;
    public bool SecondaryWeaponMustReload => Data?.SecondaryWeapon?.MustReload ?? false;
    public bool SecondaryWeaponFaceNearestEnemy => Data?.SecondaryWeapon?.FaceNearestEnemy ?? false;
    public bool SecondaryWeaponIsMelee => Data?.SecondaryWeapon?.IsMelee ?? false;
    public float SecondaryWeaponCooldown => (Data?.SecondaryWeapon?.Cooldown(SecondaryWeaponLevel) ?? GameCore.MinWeaponCooldown) * WeaponsCooldownMultiplier;
    public float SecondaryWeaponReloadExtraTime => (Data?.SecondaryWeapon?.ReloadExtraTime(SecondaryWeaponLevel) ?? GameCore.MinWeaponReloadTime) * WeaponsCooldownMultiplier;
    public int SecondaryWeaponBullets => Mathf.RoundToInt((Data?.SecondaryWeapon?.Bullets(SecondaryWeaponLevel) ?? GameCore.MinWeaponBullets) * WeaponsBulletsMultiplier);
    public float SecondaryWeaponThreshold => (Data?.SecondaryWeapon?.Threshold(SecondaryWeaponLevel) ?? GameCore.MinWeaponThreshold) * WeaponsThresholdMultiplier;
    public bool SecondaryWeaponHasFixedThreshold => Data?.SecondaryWeapon?.IsThresholdFixed ?? false;

    public float SecondaryWeaponOffset => Data?.SecondaryWeapon?.Offset(SecondaryWeaponLevel) ?? GameCore.MinWeaponOffset;

    public float SpecialChargeRate => (Data?.SpecialAction?.ChargeRate(SpecialActionLevel) ?? GameCore.MinSpecialChargeRate) * SpecialChargeRateMultiplier;

    /// <summary>
    /// The special action is type-checked with as, so when Data.SpecialAction is another subtype
    /// these read null or the GameCore minimum.
    /// </summary>
    public List<ProjectileData> SpecialFireProjectiles => (Data?.SpecialAction as SpecialFireFrenzyData)?.Projectiles;
    public int SpecialFireProjectilesCount => (Data?.SpecialAction as SpecialFireFrenzyData)?.ProjectilesCount(SpecialActionLevel) ?? GameCore.MinSpecialFireProjectilesCount;
    public float SpecialFireCooldown => (Data?.SpecialAction as SpecialFireFrenzyData)?.FireCooldown(SpecialActionLevel) ?? GameCore.MinSpecialFireCooldown;
    public int SpecialFireAreaOfEffect => (Data?.SpecialAction as SpecialFireFrenzyData)?.AreaOfEffect(SpecialActionLevel) ?? GameCore.MinSpecialFireAreaOfEffect;


    public BaseEffectData SpecialPowerUpEffect => (Data?.SpecialAction as SpecialPowerUpData)?.Effect;

    public AircraftData SpecialSummonAircraft => (Data?.SpecialAction as SpecialSummonData)?.SupportAircraft;
    public GameObject SpecialSummonSpawnEffect => (Data?.SpecialAction as SpecialSummonData)?.SpawnEffect;
    /// <summary>
    /// Summon spawn distance and scale fall back to 0 and 1 rather than to GameCore minimums.
    /// </summary>
    public float SpecialSummonSpawnDistance => (Data?.SpecialAction as SpecialSummonData)?.SpawnDistance ?? 0;
    public float SpecialSummonScale => (Data?.SpecialAction as SpecialSummonData)?.ScaleMultiplier ?? 1;
    public float SpecialSummonDuration => (Data?.SpecialAction as SpecialSummonData)?.Duration(SpecialActionLevel) ?? GameCore.MinSpecialSummonDuration;
    public int SpecialSummonLevel => (Data?.SpecialAction as SpecialSummonData)?.SupportLevel(SpecialActionLevel) ?? GameCore.MinSpecialSummonLevel;

    public Material SpecialInvincibilityMaterial => (Data?.SpecialAction as SpecialInvincibilityData)?.SpecialMaterial;
    public float SpecialInvincibilityDuration => (Data?.SpecialAction as SpecialInvincibilityData)?.Duration(SpecialActionLevel) ?? GameCore.MinSpecialInvincibilityDuration;
    public int SpecialInvincibilityHealValue => (Data?.SpecialAction as SpecialInvincibilityData)?.HealValue(SpecialActionLevel) ?? GameCore.MinSpecialInvincibilityHealValue;


    /// <summary>
    /// Set from outside this class; both flags feed MovementSpeed on every read.
    /// </summary>
    public bool IsEvading { get; set; } = false;
    public bool IsShielding { get; set; } = false;

    /// <summary>
    /// Assigned only through SetHealth, which keeps the Dead subscription in step with it.
    /// </summary>
    private Health health;

    /// <summary>
    /// Set by InstantiateBody; the other Instantiate methods read their containers from it and do
    /// nothing while it is null.
    /// </summary>
    private AircraftBody Body;

    /// <summary>
    /// Only secondary weapons, shield and special action rebuild when Data raises a change; the
    /// body, wings and primary weapons are rebuilt only by CreateAircraft. Subscriptions are made
    /// on the Data object that is assigned when Start runs.
    /// </summary>
    private void Start()
    {
        if (Data != null)
        {
            Data.SecWpnChanged += InstantiateSecondaryWeapons;
            Data.ShieldChanged += InstantiateShield;
            Data.SpecialChanged += InstantiateSpecialAction;
        }
    }

    private void SetInputHandler(InputHandler newInputHandler)
    {
        // The event fires before the field changes, so a handler that reads InputHandlerInstance
        // still sees the previous handler while the new one arrives as the argument.
        InputHandlerChanged?.Invoke(newInputHandler);
        inputHandlerInstance = newInputHandler;
    }

    /// <summary>
    /// The order matters: InstantiateBody replaces Body, and every later step looks up its
    /// container on that new Body.
    /// </summary>
    public void CreateAircraft()
    {
        InstantiateBody();
        InstantiateWings();
        InstantiatePrimaryWeapons();
        InstantiateSecondaryWeapons();
        InstantiateShield();
        InstantiateSpecialAction();
    }

    private void InstantiateBody()
    {
        // Removes every existing child, the previous body included, iterating backwards by index.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Destroy(transform.GetChild(i).gameObject);
        }

        if (Data?.Body?.GameObject != null)
        {
            // Body stays null when the prefab has no AircraftBody, and the later part steps then
            // return early.
            Body = Instantiate(Data.Body.GameObject, transform)?.GetComponent<AircraftBody>();
            if (Body != null)
            {
                // Uniform scale from data, e.g. ScaleMultiplier 2 gives a local scale of (2, 2,
                // 2).
                Body.transform.localScale = Vector3.one * Data.ScaleMultiplier;
            }
        }
    }

    private void InstantiateWings()
    {
        GameObject WingsContainer = Body?.WingsContainer;
        // Without a container the old wings are neither cleared nor replaced.
        if (WingsContainer == null)
        {
            return;
        }

        for (int i = WingsContainer.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(WingsContainer.transform.GetChild(i).gameObject);
        }

        if (Data?.Wings?.GameObject != null)
        {
            Instantiate(Data.Wings.GameObject, WingsContainer.transform);
        }
    }

    private void InstantiatePrimaryWeapons()
    {
        GameObject PrimaryWeaponsContainer = Body?.PrimaryWeaponsContainer;
        if (PrimaryWeaponsContainer == null)
        {
            return;
        }

        // Every child of the container is a mount, and each mount is cleared and given one weapon
        // copy, so the weapon count follows the number of mounts in the body prefab, not
        // PrimaryWeaponsAmount.
        for (int iM = PrimaryWeaponsContainer.transform.childCount - 1; iM >= 0; iM--)
        {
            GameObject mount = PrimaryWeaponsContainer.transform.GetChild(iM).gameObject;
            for (int i = mount.transform.childCount - 1; i >= 0; i--)
            {
                Destroy(mount.transform.GetChild(i).gameObject);
            }

            if (Data?.PrimaryWeapon?.GameObject != null)
            {
                Instantiate(Data.PrimaryWeapon.GameObject, mount.transform);
            }
        }
    }

    /// <summary>
    /// Same mount-by-mount rebuild as the primary weapons; also runs from Data.SecWpnChanged.
    /// </summary>
    private void InstantiateSecondaryWeapons()
    {
        GameObject SecondaryWeaponsContainer = Body?.SecondaryWeaponsContainer;
        if (SecondaryWeaponsContainer == null)
        {
            return;
        }

        for (int iM = SecondaryWeaponsContainer.transform.childCount - 1; iM >= 0; iM--)
        {
            GameObject mount = SecondaryWeaponsContainer.transform.GetChild(iM).gameObject;
            for (int i = mount.transform.childCount - 1; i >= 0; i--)
            {
                Destroy(mount.transform.GetChild(i).gameObject);
            }

            if (Data?.SecondaryWeapon?.GameObject != null)
            {
                Instantiate(Data.SecondaryWeapon.GameObject, mount.transform);
            }
        }
    }

    /// <summary>
    /// Clears the shield container and spawns the shield prefab there; also runs from
    /// Data.ShieldChanged.
    /// </summary>
    private void InstantiateShield()
    {
        GameObject ShieldContainer = Body?.ShieldContainer;
        if (ShieldContainer == null)
        { 
            return;
        }
        for (int i = ShieldContainer.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(ShieldContainer.transform.GetChild(i).gameObject);
        }

        if (Data?.Shield?.GameObject != null)
        {
            Instantiate(Data.Shield.GameObject, ShieldContainer.transform);
        }
    }

    /// <summary>
    /// Clears the special-action container and spawns its prefab there; also runs from
    /// Data.SpecialChanged.
    /// </summary>
    private void InstantiateSpecialAction()
    {
        GameObject SpecialActionContainer = Body?.SpecialActionContainer;
        if (SpecialActionContainer == null)
        {
            return;
        }
        for (int i = SpecialActionContainer.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(SpecialActionContainer.transform.GetChild(i).gameObject);
        }

        if (Data?.SpecialAction?.GameObject != null)
        {
            Instantiate(Data.SpecialAction.GameObject, SpecialActionContainer.transform);
        }
    }

    /// <summary>
    /// Unsubscribes from the old Health first so Die is attached to at most one Health at a time;
    /// passing null simply detaches.
    /// </summary>
    public void SetHealth(Health newHealth)
    {
        if (health != null)
        {
            health.Dead -= Die;
        }

        health = newHealth;

        if (health != null)
        {
            health.Dead += Die;
        }
    }

    /// <summary>
    /// Nothing happens without Data. The aircraft counts as the player when it has a
    /// PlayerInputHandler component.
    /// </summary>
    private void Die()
    {
        if (Data == null)
        {
            return;
        }

        AircraftBody body = GetComponentInChildren<AircraftBody>();
        bool isPlayer = GetComponent<PlayerInputHandler>() != null;

        if (isPlayer && body != null)
        {
            // A dying player's body has its rotation and data scale restored instead of being
            // broken apart.
            body.transform.rotation = Quaternion.identity;
            body.transform.localScale = Vector3.one * Data.ScaleMultiplier;
        }
        else if (!isPlayer)
        {
            // Non-players add their ScoreOnDeath to the run score, even when no body is found.
            GameCore.CurrentRunData.AlterScore(Data.ScoreOnDeath, RunData.AlterationCause.Death);
        }

        if (body != null && body.DeathParticles != null)
        {
            // Particles are spawned unparented at the body's world pose, so they do not follow the
            // aircraft's transform.
            Instantiate(body.DeathParticles.gameObject, body.transform.position, body.transform.rotation);
        }

        // Spawn a Drop
        if (body != null)
        {
            // GetDrop may yield no drop; the drop keeps only the body's yaw, so it spawns level
            // whatever the body's pitch and roll.
            PickUpData drop = Data?.GetDrop();
            drop?.Instantiate(body.transform.position, Quaternion.Euler(0, body.transform.rotation.eulerAngles.y, 0));
        }

        // The break-apart animation plays only for enemies with a body; the player stays intact.
        if (!isPlayer && body != null)
        {
            StartCoroutine(DestroyAnimation());
        }
    }

    /// <summary>
    /// Breaks the body and wings apart for about one second. It expects an AircraftWings in the
    /// children and an Animator on the body, and it does not destroy the aircraft afterwards.
    /// </summary>
    protected IEnumerator DestroyAnimation()
    {
        float dirMove = 15;
        float dirRotate = 45;

        AircraftBody body = GetComponentInChildren<AircraftBody>();
        AircraftWings wings = GetComponentInChildren<AircraftWings>();
        Animator anim = body.GetComponent<Animator>();
        RotatingObject rot = body.AddComponent<RotatingObject>();
        RotatingObject rotWings = wings.AddComponent<RotatingObject>();
        // Each axis gets a random speed in the range -15 to 15 units per second, chosen separately
        // for body and wings.
        Vector3 bodyDirection = new Vector3(UnityEngine.Random.Range(-dirMove, dirMove), UnityEngine.Random.Range(-dirMove, dirMove), UnityEngine.Random.Range(-dirMove, dirMove));
        Vector3 wingsDirection = new Vector3(UnityEngine.Random.Range(-dirMove, dirMove), UnityEngine.Random.Range(-dirMove, dirMove), UnityEngine.Random.Range(-dirMove, dirMove));
        Vector3 bodyScale = body.transform.localScale;
        Vector3 wingsScale = wings.transform.localScale;
        float t = 0;

        // Re-parenting the wings to the body's parent lets them drift and shrink independently of
        // the body.
        wings.transform.parent = body.transform.parent;
        // The animator is disabled so it stops overwriting the transforms moved below.
        anim.enabled = false;
        rot.SetRandomRotationSpeed(-dirRotate, dirRotate);
        rotWings.SetRandomRotationSpeed(-dirRotate, dirRotate);
        // t counts seconds, so the loop ends after about one second of frames. Vector3.Slerp
        // clamps its fraction, so a last step past 1 still ends at zero scale.
        while (t < 1f)
        {
            t += Time.deltaTime;
            body.transform.Translate(bodyDirection * Time.deltaTime);
            wings.transform.Translate(wingsDirection * Time.deltaTime);
            body.transform.localScale = Vector3.Slerp(bodyScale, Vector3.zero, t / 1f);
            wings.transform.localScale = Vector3.Slerp(wingsScale, Vector3.zero, t / 1f);           
            yield return null;
        }
    }

    /// <summary>
    /// Unsubscribes from the Data and Health currently assigned and removes this aircraft from
    /// GameCore.InstancedAircrafts.
    /// </summary>
    private void OnDestroy()
    {
        if (Data != null)
        {
            Data.SecWpnChanged -= InstantiateSecondaryWeapons;
            Data.ShieldChanged -= InstantiateShield;
            Data.SpecialChanged -= InstantiateSpecialAction;
        }

        if (health != null)
        {
            health.Dead -= Die;
        }

        GameCore.InstancedAircrafts.Remove(this);
    }
}

/// <summary>
/// Serializable so the multipliers appear and are saved with the Aircraft that holds them.
/// </summary>
[Serializable]
public class ProjectileModifiers
{
    public float damageMultiplier = 1f;
    /// <summary>
    /// Kept private so that changes go through scaleMultiplier and can raise ScaleChanged.
    /// </summary>
    [SerializeField] private float _scaleMultiplier = 1f;
    public float speedMultiplier = 1f;
    public float durationMultiplier = 1f;
    public float rangeMultiplier = 1f;
    public float explosionScaleMultiplier = 1f;
    public float explosionTimeMultiplier = 1f;
    public float findRangeMultiplier = 1f;
    public float rotationSpeedMultiplier = 1f;
    public float selfEffectChanceMultiplier = 1f;
    public float targetEffectChanceMultiplier = 1f;

    public float scaleMultiplier
    {
        get => _scaleMultiplier;
        set => SetScaleMultiplier(value);
    }

    public event Action ScaleChanged;
    private void SetScaleMultiplier(float value)
    {
        // Exact float comparison: setting 1f when the value is already 1f raises no event, while
        // any different value does.
        bool updateScale = _scaleMultiplier != value;

        _scaleMultiplier = value;

        if (updateScale)
        {
            ScaleChanged?.Invoke();
        }
    }
}

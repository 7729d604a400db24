/*
 * Runs one fired shot from the moment it is enabled until it deactivates: it moves along its
 * facing or follows a muzzle, can steer toward the nearest enemy aircraft, deals damage and
 * effects through trigger callbacks, and ends by exploding, shrinking or simply turning off.
 * SetOwnerData supplies the owner, the owner type and the ProjectileData. Most tuning values are
 * read live from that data at the owner's current level, times the aircraft's projectile
 * modifiers. OnEnable resets per-life state and starts the time and distance lifetime coroutines,
 * so a deactivated shot can be enabled again and start over. Touched entities are tracked in
 * activeCollisions so that enter, stay and exit share per-entity damage timing.
 */
using static GameCore;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// The trigger callbacks below depend on a collider on this object; Unity adds one when the
/// component is added if none is present.
/// </summary>
[RequireComponent(typeof(Collider))]
public class Projectile : MonoBehaviour
{
    /// <summary>
    /// Chooses which aircraft level GetLevel reads: the primary weapon level, the secondary weapon
    /// level or the special action level.
    /// </summary>
    public enum OwnerType { Primary, Secondary, Special }

    /// <summary>
    /// Raised from OnDisable, so it fires every time the shot deactivates, including at the end of
    /// Die, and not just when the object is destroyed.
    /// </summary>
    public event Action Destroyed;


    /// <summary>
    /// When set, Awake makes the AudioSource loop, so the clip keeps playing until OnDisable stops
    /// it.
    /// </summary>
    [SerializeField] protected bool hasLoopingSound;
    [SerializeField] protected ParticleSystem hitParticles;
    [SerializeField] protected ParticleSystem dieParticles;
    /// <summary>
    /// When set, hit and die particles are child objects that are switched on in place. Otherwise
    /// PlayParticles spawns a scaled copy at the spawn point or at the shot. Move also hides the
    /// internal hit particles while an extendable beam grows freely.
    /// </summary>
    [SerializeField] protected bool internalHitParticles;
    [SerializeField] protected Transform particlesSpawnPoint;
    /// <summary>
    /// Played in OnEnable and stopped as the first step of Die.
    /// </summary>
    [SerializeField] protected ParticleSystem[] projectileFXs;


    protected AircraftWeaponsController controller;
    protected MeshRenderer meshRenderer;
    protected AudioSource audioSource;
    protected LineRenderer lineRenderer;
    protected TrailRenderer trailRenderer;

    protected Aircraft aircraft;
    /// <summary>
    /// Set only by the first SetOwnerData call that finds it empty. CheckOwnerAlive destroys dead
    /// or fixed shots once this object is gone.
    /// </summary>
    protected GameObject owner;
    protected OwnerType ownerType;
    protected ProjectileData data;
    /// <summary>
    /// Homing target chosen by SearchTarget and cleared in OnEnable. Trigger handlers use a local
    /// of the same name for the hit entity.
    /// </summary>
    protected AircraftBody target;
    /// <summary>
    /// One entry per touched entity. The key is the object carrying Health, or the collider's own
    /// object when there is none. Each entry holds the colliders still overlapping and the next
    /// time stay damage is due.
    /// </summary>
    protected List<ActiveCollision> activeCollisions;
    /// <summary>
    /// Captured once in Awake. Scaling always starts from it, so modifier changes replace the scale
    /// instead of compounding it.
    /// </summary>
    protected Vector3 baseScale;
    protected Vector3 baseOffset;
    /// <summary>
    /// Used with Translate in local space, so the shot travels along whatever way it currently
    /// faces. Reset to forward on each enable.
    /// </summary>
    protected Vector3 moveDirection;
    /// <summary>
    /// Random spread in degrees per second of world-space rotation, chosen anew on each enable.
    /// </summary>
    protected Vector3 thresholdVector;
    /// <summary>
    /// When true, the spread is applied in a single Move call and then stops, giving a fixed
    /// angular offset. When false, it is applied every frame, so the path keeps curving.
    /// </summary>
    protected bool isThresholdFixed;
    protected bool fixedThresholdCalculated;

    /// <summary>
    /// A fixed shot copies this transform's position and rotation every Move, so it has to be
    /// assigned before a fixed shot moves.
    /// </summary>
    public Transform MuzzleTransform { get; set; }
    public Faction Faction { get; protected set; }
    /// <summary>
    /// Set by Die and cleared by OnEnable. Once dead, a non-fixed shot stops moving, and it stops
    /// colliding unless it explodes.
    /// </summary>
    public bool IsDead { get; protected set; }

    public bool IsPersistent => data?.IsPersistent ?? false;

    /// <summary>
    /// Recomputed on every access, so a weapon level change on the aircraft affects shots already
    /// in flight.
    /// </summary>
    protected int Level => GetLevel();
    protected ProjectileData.ValidTargetType TargetType => data?.TargetType ?? ProjectileData.ValidTargetType.AnyButProjectile;
    protected bool IsFixed => data?.IsFixed ?? false;
    protected bool IsExtendable => data?.IsExtendable ?? false;
    protected bool Piercing => data?.Piercing ?? false;
    protected bool IgnoreResistance => data?.IgnoreResistance ?? false;
    protected float DamageInterval => data?.DamageInterval ?? 0;
    /// <summary>
    /// Each combined value is the data value at the current level times the matching modifier. If
    /// data, aircraft or modifiers is null, the lifted product is null and the ?? yields 0. For
    /// example, Damage(level) 10 with damageMultiplier 1.5 gives 15, while a shot whose owner has
    /// no Aircraft above it gets 0 speed and 0 damage.
    /// </summary>
    protected float SelfEffectChance => data?.SelfEffectChance(Level) * aircraft?.ProjectilesModifiers?.selfEffectChanceMultiplier ?? 0;
    protected float TargetEffectChance => data?.TargetEffectChance(Level) * aircraft?.ProjectilesModifiers?.targetEffectChanceMultiplier ?? 0;
    protected float Speed => data?.Speed(Level) * aircraft?.ProjectilesModifiers?.speedMultiplier ?? 0;
    protected float Damage => data?.Damage(Level) * aircraft?.ProjectilesModifiers?.damageMultiplier ?? 0;
    protected float ScaleMultiplier => data?.ScaleMultiplier(Level) * aircraft?.ProjectilesModifiers?.scaleMultiplier ?? 0;
    protected float Duration => data?.Duration(Level) * aircraft?.ProjectilesModifiers?.durationMultiplier ?? 0;
    /// <summary>
    /// Used as the distance lifetime, as the maximum beam length and as the raycast length in
    /// ResizeProjectile.
    /// </summary>
    public float Range => data?.Range(Level) * aircraft?.ProjectilesModifiers?.rangeMultiplier ?? 0;
    protected float FindRange => data?.FindRange(Level) * aircraft?.ProjectilesModifiers?.findRangeMultiplier ?? 0;
    protected float RotationSpeed => data?.RotationSpeed(Level) * aircraft?.ProjectilesModifiers?.rotationSpeedMultiplier ?? 0;
    protected float ExplosionTime => data?.ExplosionTime(Level) * aircraft?.ProjectilesModifiers?.explosionTimeMultiplier ?? 0;
    protected float ExplosionScaleMultiplier => data?.ExplosionScale(Level) * aircraft?.ProjectilesModifiers?.explosionScaleMultiplier ?? 0;
    protected BaseEffectData SelfEffect => data?.SelfEffect;
    protected BaseEffectData TargetEffect => data?.TargetEffect;


    /// <summary>
    /// With no aircraft, every owner type yields level 0.
    /// </summary>
    private int GetLevel()
    {
        switch(ownerType)
        {
            case OwnerType.Primary:
            {
                return aircraft?.PrimaryWeaponLevel ?? 0;
            }
            case OwnerType.Secondary:
            {
                return aircraft?.SecondaryWeaponLevel ?? 0;
            }
            case OwnerType.Special:
            {
                return aircraft?.SpecialActionLevel ?? 0;
            }
            default:
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// OnEnable, CalculateThresholdVector and the scale methods all read the controller, aircraft
    /// and data resolved here.
    /// </summary>
    public void SetOwnerData(GameObject newOwner, OwnerType newOwnerType, ProjectileData projectileData)
    {
        // The first owner and owner type are kept; later calls only swap the data and re-resolve
        // everything else from that kept owner.
        if(owner == null)
        {
            owner = newOwner;
            ownerType = newOwnerType;
        }

        data = projectileData;

        // The weapons controller must sit on the owner object itself, while the aircraft may be on
        // the owner or any parent.
        controller = owner?.GetComponent<AircraftWeaponsController>();

        aircraft = owner?.GetComponentInParent<Aircraft>();

        // With no FactionSelector above the owner, the shot belongs to None.
        Faction = owner?.GetComponentInParent<FactionSelector>()?.Faction ?? Faction.None;

        if(aircraft != null && aircraft.ProjectilesModifiers != null)
        {
            // The handler is removed before it is added, so calling this again on a reused shot
            // keeps one subscription; OnDestroy removes it.
            aircraft.ProjectilesModifiers.ScaleChanged -= UpdateScale;
            aircraft.ProjectilesModifiers.ScaleChanged += UpdateScale;
        }

        // Polls the owner once per second, starting one second from now.
        InvokeRepeating(nameof(CheckOwnerAlive), 1, 1);
    }

    /// <summary>
    /// Only dead or fixed shots react to a lost owner. A live free shot keeps flying after its
    /// owner is destroyed. Returning false tells Move not to touch the muzzle of a shot that is
    /// being destroyed.
    /// </summary>
    protected virtual bool CheckOwnerAlive()
    {
        if(IsDead || IsFixed)
        {
            if(owner == null)
            {
                StopAllCoroutines();
                // Stopping coroutines and invokes first keeps the lifetime loops and the repeating
                // poll from running on an object that is being destroyed.
                CancelInvoke();

                Destroy(gameObject);
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Caches the optional components, any of which may be missing. The renderers are checked for
    /// null everywhere they are used.
    /// </summary>
    protected virtual void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        meshRenderer = GetComponent<MeshRenderer>();
        lineRenderer = GetComponent<LineRenderer>();
        trailRenderer= GetComponentInChildren<TrailRenderer>();


        baseScale = transform.localScale;

        baseOffset = transform.position - owner.transform.position;

        // Created once and cleared on each enable, so one list serves every life of the shot.
        activeCollisions = new List<ActiveCollision>();

        if(hasLoopingSound && audioSource != null)
            audioSource.loop = true;
    }

    /// <summary>
    /// Order matters: scale and spread are set before the lifetime coroutines start, and both
    /// coroutines read Duration and Range live on each frame.
    /// </summary>
    protected virtual void OnEnable()
    {
        StartingUpdateScale();

        moveDirection = Vector3.forward;

        activeCollisions.Clear();

        target = null;

        IsDead = false;

        foreach(ParticleSystem particles in projectileFXs)
            particles.Play();

        // New spread each life, and the fixed-spread flag is reset so the new offset is applied
        // again.
        CalculateThresholdVector();

        fixedThresholdCalculated = false;

        // Either limit may be zero, which disables it. If both run, the first to finish calls
        // LifeTimeElapsed and the later call does nothing because Die checks IsDead. Fixed shots
        // skip the distance limit since they do not travel.
        if(Duration > 0)
            StartCoroutine(KeepAliveTime());

        if(!IsFixed && Range > 0)
            StartCoroutine(KeepAliveDistance());

        if(audioSource != null && audioSource.clip != null)
            audioSource.Play();
    }

    /// <summary>
    /// Spread comes from the controller's slot. With no controller, no aircraft, or another slot,
    /// threshold stays 0, so there is no spread, and isThresholdFixed keeps its previous value.
    /// </summary>
    protected void CalculateThresholdVector()
    {
        float threshold = 0;

        if(controller != null && aircraft != null)
        {
            if(controller.Slot == AircraftWeaponData.WeaponSlot.Primary)
            {
                threshold = aircraft.PrimaryWeaponThreshold;
                isThresholdFixed = aircraft.PrimaryWeaponHasFixedThreshold;
            }
            else if(controller.Slot == AircraftWeaponData.WeaponSlot.Secondary)
            {
                threshold = aircraft.SecondaryWeaponThreshold;
                isThresholdFixed = aircraft.SecondaryWeaponHasFixedThreshold;
            }
        }

        float xAxis = UnityEngine.Random.Range(-threshold, threshold);
        float yAxis = UnityEngine.Random.Range(-threshold, threshold);

        // The vector is used as world Euler angles. In top view only the Y axis turns (yaw); in
        // side view only the X axis turns (pitch). For example, threshold 5 in top view gives a
        // yaw rate between -5 and 5, times ThresholdRotationSpeed.
        if(GameCore.CurrentFlightMode == GameCore.View.TopView)
            thresholdVector = new Vector3(0, yAxis, 0);
        else if(GameCore.CurrentFlightMode == GameCore.View.SideView)
            thresholdVector = new Vector3(xAxis, 0, 0);
        else
            thresholdVector = new Vector3(xAxis, yAxis, 0);
    }

    /// <summary>
    /// Counts frame time until Duration is reached. For example, Duration 2 at 60 fps ends after
    /// about 120 frames. If the shot dies or deactivates first, the loop exits without calling
    /// LifeTimeElapsed.
    /// </summary>
    protected IEnumerator KeepAliveTime()
    {
        var currentTime = 0f;

        while(currentTime < Duration && !IsDead && gameObject.activeInHierarchy)
        {
            currentTime += Time.deltaTime;

            yield return null;
        }

        if(!IsDead && gameObject.activeInHierarchy)
            LifeTimeElapsed();
    }

    /// <summary>
    /// Sums per-frame displacement, so a homing or curving path is measured by its travelled
    /// length, not by the straight-line distance. For example, Speed 20 and Range 100 end after
    /// about 5 seconds.
    /// </summary>
    protected IEnumerator KeepAliveDistance()
    {
        Vector3 lastPosition = gameObject.transform.position;
        Vector3 currentPosition = lastPosition;

        var currentRange = 0f;

        while(currentRange < Range && !IsDead && gameObject.activeInHierarchy)
        {
            currentPosition = gameObject.transform.position;

            currentRange += (Mathf.Abs((lastPosition - currentPosition).magnitude));

            lastPosition = currentPosition;

            yield return null;
        }

        if(!IsDead && gameObject.activeInHierarchy)
            LifeTimeElapsed();
    }

    protected virtual void Update()
    {
        // Iterates backwards so that removing an entry does not skip the next one.
        for(var i = activeCollisions.Count -1; i >= 0; i--)
        {
            var active = activeCollisions[i];
            // Entities that were destroyed or deactivated never send a trigger exit, so their
            // entries are dropped here.
            if(active.Target==null || !active.Target.activeInHierarchy)
            {
                activeCollisions.Remove(active);
            }
            else
            {
                for(var c = active.Colliders.Count - 1; c >= 0; c--)
                {
                    var collider = active.Colliders[c];
                    if(collider == null || !collider.enabled)
                        active.Colliders.Remove(collider);
                }
                // Once every collider of an entity is gone or disabled, the entry is dropped, so
                // touching it again counts as a new hit with immediate damage.
                if(active.Colliders.Count == 0)
                    activeCollisions.Remove(active);
            }
        }

        // A fixed shot lasts only while its controller reports a cooldown. Later frames keep
        // starting Die, but each call returns at once because IsDead is already set.
        if(IsFixed && (controller == null || !controller.IsInCooldown))
        {
            StartCoroutine(Die(false));
            return;
        }

        // Fixed shots keep following the muzzle while dying or exploding. Dead free shots freeze
        // where they are.
        if(!IsDead || IsFixed)
            Move();
    }

    protected virtual void Move()
    {
        if(IsFixed)
        {
            // Stops here when CheckOwnerAlive has just destroyed the shot.
            if(!CheckOwnerAlive())
                return;

            transform.position = MuzzleTransform.position;
            transform.rotation = MuzzleTransform.rotation;
        }
        else
        {
            // Turns part of the way toward the target each frame. For example, RotationSpeed 3 at
            // 60 fps covers about 5% of the remaining angle per frame.
            if(FindRange > 0 && target != null)
            {
                var targetRot = Quaternion.LookRotation(target.transform.position - transform.position);

                transform.rotation = Quaternion.Slerp(transform.rotation, targetRot, RotationSpeed * Time.deltaTime);
            }

            if(!fixedThresholdCalculated)
                transform.Rotate(thresholdVector * GameCore.ThresholdRotationSpeed * Time.deltaTime, Space.World);

            // Moves Speed times deltaTime per frame along the current facing, after homing and
            // spread have turned it.
            transform.Translate(moveDirection * Speed * Time.deltaTime);

            // A search runs every frame until a target is found. A destroyed target compares equal
            // to null, which starts a new search.
            if(FindRange > 0f && target == null)
                SearchTarget();
        }

        // An extendable beam grows its Z scale by Speed times deltaTime per frame, only while it
        // touches nothing, until the scale reaches Range. ResizeProjectile shortens it on contact.
        if(IsExtendable && activeCollisions.Count == 0 && transform.localScale.z < Range)
        {
            transform.localScale += Vector3.forward * Speed * Time.deltaTime;

            if(internalHitParticles && hitParticles != null && hitParticles.gameObject.activeInHierarchy)
            {
                hitParticles.Stop();
                hitParticles.gameObject.SetActive(false);
            }
        }

        // Set after the first Move, so a fixed spread is applied for one frame only.
        if(!fixedThresholdCalculated && isThresholdFixed)
            fixedThresholdCalculated = true;
    }

    /// <summary>
    /// Picks the closest AircraftBody of another faction that lies strictly within FindRange. The
    /// search radius shrinks to each closer find; for example, bodies at 40 and 25 within 50 end on
    /// the one at 25. Aircraft without a FactionSelector are skipped.
    /// </summary>
    private void SearchTarget()
    {
        var position = transform.position;

        var currentRange = FindRange;

        foreach(var targetAircraft in GameCore.InstancedAircrafts)
        {
            var selector = targetAircraft.GetComponent<FactionSelector>();
            if(selector == null)
                continue;

            if(selector.Faction == Faction)
                continue;

            var body = targetAircraft.GetComponentInChildren<AircraftBody>();
            var distance = body.transform.position - position;

            if (distance.magnitude < currentRange)
            {
                target = body;
                currentRange = distance.magnitude;
            }
        }
    }

    protected virtual void OnTriggerEnter(Collider other)
    {
        if(!IsValidCollision(other, out var otherFaction))
            return;


        // All lookups search the collider's parents, so hitting any child collider of an aircraft
        // or obstacle counts as hitting it.
        var otherProjectile = other.gameObject.GetComponentInParent<Projectile>();
        var obstacle = other.gameObject.GetComponentInParent<Obstacle>();

        var otherAircraft = other.gameObject.GetComponentInParent<AircraftBody>();

        var shield = other.gameObject.GetComponentInParent<AircraftShield>();
        var health = other.gameObject.GetComponentInParent<Health>();

        // Keying on the Health object makes several colliders of one entity count as a single hit.
        var target = health != null ? health.gameObject : other.gameObject;


        var inEntity = false;


        // Another collider of an entity already being touched is only recorded; it deals no new
        // damage.
        foreach(var active in activeCollisions)
        {
            if(active.Target == target)
            {
                inEntity = true;
                active.Colliders.Add(other);
            }
        }

        if(!inEntity)
        {
            // Stay damage becomes due after one DamageInterval from now.
            activeCollisions.Add(new ActiveCollision(target, other, Time.time + DamageInterval));


            // A shield takes the full damage with no resistance, and hitting it skips both self
            // and target effects.
            if(shield != null)
            {
                shield.DamageShield(Damage);
            }
            else if(health != null)
            {
                var targetAircraft = otherAircraft?.GetComponentInParent<Aircraft>();
                var totalDamage = Damage;
                // Aircraft resistance takes precedence over obstacle resistance. For example,
                // Damage 20 and DamageReduction 0.25 give 15. An obstacle without data counts as 0
                // reduction.
                if(targetAircraft != null && !IgnoreResistance)
                    totalDamage = Damage * (1 - targetAircraft.DamageReduction);
                else if(obstacle != null && !IgnoreResistance)
                    totalDamage = Damage * (1 - (obstacle.Data?.DamageReduction ?? 0));

                health.AlterHealth(-totalDamage, true, Faction);
            }

            if(shield == null)
            {
                // The roll is a random value from 0 to 1 compared with the chance, so a chance of
                // 1 or more always fires.
                if(SelfEffect != null && owner != null && UnityEngine.Random.Range(0f,1f) <= SelfEffectChance)
                {
                    var shootingAircraft = owner.GetComponentInParent<AircraftBody>();

                    SelfEffect.Instantiate(shootingAircraft?.gameObject, Level, Faction);
                }

                // The effect lands on the first match: another projectile, then an aircraft body,
                // then an obstacle. On anything else, no effect is applied.
                if(TargetEffect != null && UnityEngine.Random.Range(0f,1f) <= TargetEffectChance)
                {
                    if(otherProjectile != null)
                        TargetEffect.Instantiate(otherProjectile.gameObject, Level, Faction);
                    else if(otherAircraft != null)
                        TargetEffect.Instantiate(otherAircraft.gameObject, Level, Faction);
                    else if(obstacle != null)
                        TargetEffect.Instantiate(obstacle.gameObject, Level, Faction);
                }
            }

            // The renderer shrinks only when this hit will end the shot and no explosion follows:
            // not piercing, not persistent, and ExplosionTime of 0.
            StartCoroutine(PlayParticles(shield == null ? hitParticles : dieParticles, !Piercing && !IsPersistent && ExplosionTime == 0));
            

            // A non-piercing shot dies on any hit. A piercing shot dies on a shield only if it is
            // neither extendable nor fixed. Other extendable piercing beams are cut to the contact
            // point and keep going.
            if(!Piercing || (shield && Piercing && !IsExtendable && !IsFixed))
            {
                StartCoroutine(Die(false));
            }
            else if(IsExtendable)
            {
                ResizeProjectile(other);
            }
        }
    }

    /// <summary>
    /// Deals repeated damage to an entity that is already tracked, once every DamageInterval.
    /// Because the due time is shared per entity, an entity touching with two colliders is still
    /// damaged once per interval.
    /// </summary>
    protected virtual void OnTriggerStay(Collider other)
    {
        if(!IsValidCollision(other, out var otherFaction))
            return;


        var health = other.gameObject.GetComponentInParent<Health>();

        var target = health != null ? health.gameObject : other.gameObject;


        foreach(var active in activeCollisions)
        {
            if(active.Target == target)
            {
                // Fixed extendable beams re-clip on every physics step as the target moves.
                if(IsExtendable && IsFixed)
                    ResizeProjectile(other);

                AircraftShield shield = null;

                // The shield is looked up across all of the entity's tracked colliders, not only
                // the one reporting this step.
                foreach(var collider in active.Colliders)
                {
                    if(collider != null && shield == null)
                        shield = collider.gameObject.GetComponentInParent<AircraftShield>();
                }

                // For example, with an interval of 0.5, an entry made at t=3 deals stay damage at
                // 3.5, 4.0 and so on. With an interval of 0, it deals damage on every physics
                // step.
                if(active.Time <= Time.time)
                {
                    active.Time = Time.time + DamageInterval;

                    if(shield != null)
                    {
                        shield.DamageShield(Damage);
                    }
                    else if(health != null)
                    {
                        // Resistance and effects follow the same rules as OnTriggerEnter, but the
                        // objects are looked up again from this collider.
                        var targetAircraft = other.gameObject.GetComponentInParent<Aircraft>();
                        var obstacle = other.gameObject.GetComponentInParent<Obstacle>();

                        var totalDamage = Damage;
                        if(targetAircraft != null && !IgnoreResistance)
                            totalDamage = Damage * (1 - targetAircraft.DamageReduction);
                        else if(obstacle != null && !IgnoreResistance)
                            totalDamage = Damage * (1 - (obstacle.Data?.DamageReduction ?? 0));

                        health.AlterHealth(-totalDamage, true, Faction);
                    }

                    if(shield == null)
                    {
                        if(SelfEffect != null && owner != null && UnityEngine.Random.Range(0f,1f) <= SelfEffectChance)
                        {
                            var shootingAircraft = owner.GetComponentInParent<AircraftBody>();

                            SelfEffect.Instantiate(shootingAircraft?.gameObject, Level, Faction);
                        }

                        if(TargetEffect != null && UnityEngine.Random.Range(0f,1f) <= TargetEffectChance)
                        {
                            var otherProjectile = other.gameObject.GetComponentInParent<Projectile>();
                            var obstacle = other.gameObject.GetComponent<Obstacle>();
                            var otherAircraft = other.gameObject.GetComponentInParent<AircraftBody>();

                            if(otherProjectile != null)
                                TargetEffect.Instantiate(otherProjectile.gameObject, Level, Faction);
                            else if(otherAircraft != null)
                                TargetEffect.Instantiate(otherAircraft.gameObject, Level, Faction);
                            else if(obstacle != null)
                                TargetEffect.Instantiate(obstacle.gameObject, Level, Faction);
                        }
                    }

                    
                    // Repeated hits show particles without shrinking the shot.
                    StartCoroutine(PlayParticles(shield == null ? hitParticles : dieParticles, false));
                }
            }
        }
    }

    /// <summary>
    /// Removes only this collider; the entity's entry stays until its ActiveCollision reports no
    /// colliders left.
    /// </summary>
    protected virtual void OnTriggerExit(Collider other)
    {
        if(!IsValidCollision(other, out var otherFaction))
            return;


        var health = other.gameObject.GetComponentInParent<Health>();

        var target = health != null ? health.gameObject : other.gameObject;


        for(var i = activeCollisions.Count - 1; i >= 0; i--)
        {
            var active = activeCollisions[i];
            if(active.Target == target)
            {
                if(active.Colliders.Contains(other))
                {
                    active.Colliders.Remove(other);

                    if(active.Count <= 0)
                    {
                        activeCollisions.Remove(active);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rejects disabled objects, area markers, UI targets and pickups. Projectile-only shots accept
    /// only live enemy projectiles. Other shots accept only non-projectiles of a different faction,
    /// and anything with no faction counts as None. A dead shot can still hit things only while it
    /// is exploding.
    /// </summary>
    protected virtual bool IsValidCollision(Collider other, out Faction? otherFaction)
    {
        // otherFaction is filled only in the AnyButProjectile branch and stays null otherwise.
        otherFaction = null;

        if(!this.enabled || !gameObject.activeInHierarchy || !other.enabled || !other.gameObject.activeInHierarchy)
            return false;

        if(other.gameObject.GetComponent<EnemyArea>() ||
            other.gameObject.GetComponent<UITarget>() ||
            other.gameObject.GetComponent<PickUp>())
        {
            return false;
        }

        // Target types other than these two skip both checks and reach only the dead-shot test.
        if(TargetType == ProjectileData.ValidTargetType.Projectile)
        {
            var otherProj = other.gameObject.GetComponentInParent<Projectile>();
            if(otherProj == null || otherProj.IsDead || otherProj.Faction == Faction)
                return false;
        }
        else if(TargetType == ProjectileData.ValidTargetType.AnyButProjectile)
        {
            var otherProj = other.gameObject.GetComponentInParent<Projectile>();

            var selector = other.gameObject.GetComponentInParent<FactionSelector>();
            otherFaction = selector?.Faction ?? Faction.None;

            if(otherProj != null || otherFaction == Faction)
                return false;
        }

        if(ExplosionTime == 0 && IsDead)
            return false;


        return true;
    }

    /// <summary>
    /// Measures the distance to the surface of the touched object when a forward raycast within
    /// Range hits it first. Otherwise it falls back to the distance between centres. The beam only
    /// ever shortens here; for example, a Z scale of 30 with a surface hit at 12 becomes 12, capped
    /// at Range.
    /// </summary>
    protected void ResizeProjectile(Collider other)
    {
        float targetRange;

        if(Physics.Raycast(transform.position, transform.forward, out var hit, Range) &&
            hit.collider.gameObject == other.gameObject)
        {
            targetRange = hit.distance;
        }
        else
        {
            targetRange = (other.gameObject.transform.position - transform.position).magnitude;
        }

        if(transform.localScale.z > targetRange)
        {
            transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, Mathf.Min(targetRange, Range));
        }
    }

    /// <summary>
    /// A virtual hook so that subclasses can change what happens when time or distance runs out.
    /// </summary>
    protected virtual void LifeTimeElapsed()
    {
        StartCoroutine(Die(true));
    }

    protected virtual IEnumerator Die(bool isLifeTimeElapsed)
    {
        // The guard makes Die run once per life, however many hits, timers or Update calls start
        // it.
        if(IsDead)
            yield break;

        IsDead = true;

        foreach(var particles in projectileFXs)
            particles.Stop();

        // An explosion takes priority over die particles. Die particles with shrinking play only
        // when the lifetime ran out without an explosion. A plain hit death just turns off.
        if(ExplosionTime > 0)
        {
            yield return StartCoroutine(Explode());
        }
        else if(isLifeTimeElapsed)
        {
            yield return StartCoroutine(PlayParticles(dieParticles, true));
        }        


        // Deactivating stops this object's coroutines and raises Destroyed through OnDisable.
        gameObject.SetActive(false);

        // Restores the mesh renderer so that the next enable starts visible.
        if(meshRenderer != null)
            meshRenderer.enabled = true;
    }

    /// <summary>
    /// Grows the shot to ExplosionScaleMultiplier times its size over ExplosionTime, then shrinks
    /// it to zero over half that time. For example, time 1 and multiplier 3 go from 1 to 3 in one
    /// second, then to 0 in half a second. The shot keeps colliding throughout, because
    /// IsValidCollision allows dead shots that explode.
    /// </summary>
    protected virtual IEnumerator Explode()
    {
        float descaleTime = ExplosionTime/2;

        var currentScale = transform.localScale;
        var lineWidth = lineRenderer != null ? lineRenderer.widthMultiplier : 0;
        var trailWidth = trailRenderer != null ? trailRenderer.widthMultiplier : 0;
        var currentTime = 0f;
        do
        {
            currentTime += Time.deltaTime;

            // Lerp clamps its factor, so the frame that passes ExplosionTime lands on the target
            // scale.
            transform.localScale = Vector3.Lerp(currentScale, currentScale * ExplosionScaleMultiplier, currentTime/ExplosionTime);

            if(lineRenderer != null)
                lineRenderer.widthMultiplier = Mathf.Lerp(lineWidth, lineWidth * ExplosionScaleMultiplier, currentTime/ExplosionTime);

            if(trailRenderer != null)
                trailRenderer.widthMultiplier = Mathf.Lerp(trailWidth, trailWidth * ExplosionScaleMultiplier, currentTime/ExplosionTime);


            yield return null;
        }while(currentTime < ExplosionTime);


        // The shrink phase starts from wherever the grow phase ended.
        currentScale = transform.localScale;
        lineWidth = lineRenderer != null ? lineRenderer.widthMultiplier : 0;
        trailWidth = trailRenderer != null ? trailRenderer.widthMultiplier : 0;
        currentTime = 0f;
        do
        {
            currentTime += Time.deltaTime;

            transform.localScale = Vector3.Lerp(currentScale, Vector3.zero, currentTime/descaleTime);

            if(lineRenderer != null)
                lineRenderer.widthMultiplier = Mathf.Lerp(lineWidth, 0, currentTime/descaleTime);

            if(trailRenderer != null)
                trailRenderer.widthMultiplier = Mathf.Lerp(trailWidth, 0, currentTime/descaleTime);

            yield return null;
        }while(currentTime < descaleTime);
    }

    /// <summary>
    /// The wait is the system duration plus the constant part of its start lifetime; a curve-based
    /// lifetime only contributes its constant value.
    /// </summary>
    protected virtual IEnumerator PlayParticles(ParticleSystem particles, bool disableRenderer)
    {
        if(particles == null)
            yield break;

        var timeToDestroy = particles.main.duration + particles.main.startLifetime.constant;

        // Internal particles keep their own scale. Spawned copies are scaled by ScaleMultiplier
        // and use the shot's rotation.
        if(internalHitParticles)
        {
            particles.gameObject.SetActive(true);
            particles.Play();
        }
        else if(particlesSpawnPoint != null)
        {
            var ps = Instantiate(particles, particlesSpawnPoint.position, transform.rotation);
            ps.transform.localScale = Vector3.one * ScaleMultiplier;
        }
        else
        {
            var ps = Instantiate(particles, transform.position, transform.rotation);
            ps.transform.localScale = Vector3.one * ScaleMultiplier;
        }

        if(disableRenderer)
            yield return StartCoroutine(Shrink(timeToDestroy));
    }

    /// <summary>
    /// Linearly shrinks the scale and the line and trail widths to zero over transitionTime. The
    /// do-while runs at least one frame even for a very short time.
    /// </summary>
    protected virtual IEnumerator Shrink(float transitionTime)
    {
        var currentScale = transform.localScale;
        var lineWidth = lineRenderer != null ? lineRenderer.widthMultiplier : 1;
        var trailWidth = trailRenderer?.widthMultiplier ?? 1;

        var currentTime = 0f;
        do
        {
            currentTime += Time.deltaTime;

            transform.localScale = Vector3.Lerp(currentScale, Vector3.zero, currentTime/transitionTime);

            if(lineRenderer != null)
                lineRenderer.widthMultiplier = Mathf.Lerp(lineWidth, 0, currentTime/transitionTime);

            if(trailRenderer != null)
                trailRenderer.widthMultiplier = Mathf.Lerp(trailWidth, 0, currentTime/transitionTime);


            yield return null;
        }while(currentTime < transitionTime);
    }

    protected virtual void OnDisable()
    {
        // Listeners hear about every deactivation, whether it comes from Die or from outside.
        Destroyed?.Invoke();

        audioSource?.Stop();
    }

    /// <summary>
    /// Undoes the subscription made in SetOwnerData so that the modifiers hold no handler for a
    /// destroyed shot.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if(aircraft != null && aircraft.ProjectilesModifiers != null)
            aircraft.ProjectilesModifiers.ScaleChanged -= UpdateScale;
    }

    /// <summary>
    /// The final scale adds half of the aircraft's size above 1 to the shot's multiplier. For
    /// example, ScaleMultiplier 1.2 with an aircraft scale of 1.4 gives 1.2 + 0.2 = 1.4. A beam
    /// starts each life at its base length times this value.
    /// </summary>
    protected virtual void StartingUpdateScale()
    {
        var finalScale = ScaleMultiplier + (aircraft.Data.ScaleMultiplier - 1) * 0.5f;

        if(IsExtendable)
        {
            transform.localScale = new Vector3(
                baseScale.x * finalScale,
                baseScale.y * finalScale,
                baseScale.z * finalScale);
        }
        else
        {
            transform.localScale = baseScale * finalScale;
        }

        // Widths are set to the value itself, not relative to a stored base width.
        if(lineRenderer != null)
            lineRenderer.widthMultiplier = finalScale;

        if(trailRenderer != null)
            trailRenderer.widthMultiplier = finalScale;
    }

    /// <summary>
    /// Handler for the modifiers' ScaleChanged event. It applies the same formula as
    /// StartingUpdateScale, but keeps the beam's current length, or its base length if that is
    /// longer, and multiplies it by the new value.
    /// </summary>
    protected virtual void UpdateScale()
    {
        
        if(!this.gameObject.activeSelf) //Only using gameObject active self so the laser effect does not trigger if is is only behind a MaskZone.
            return;

        var finalScale = ScaleMultiplier + (aircraft.Data.ScaleMultiplier - 1) * 0.5f;

        if(IsExtendable)
        {
            transform.localScale = new Vector3(
                baseScale.x * finalScale,
                baseScale.y * finalScale,
                Mathf.Max(baseScale.z, transform.localScale.z) * finalScale);
        }
        else
        {
            transform.localScale = baseScale * finalScale;
        }

        if(lineRenderer != null)
            lineRenderer.widthMultiplier = finalScale;

        if(trailRenderer != null)
            trailRenderer.widthMultiplier = finalScale;
    }

    /// <summary>
    /// Blends the width scale linearly from currentScale to finalScale over 0.2 seconds, leaving
    /// the beam length unchanged. For example, going from 1 to 2 gives 1.5 times the base width
    /// after 0.1 seconds.
    /// </summary>
    IEnumerator RescaleLaser(float currentScale, float finalScale)
    {
        float currentTime = 0;
        float scaleTime = 0.2f;

        do
        {
            currentTime += Time.deltaTime;
            var interpolatedScale = currentScale + (currentTime/scaleTime) * (finalScale-currentScale);
            this.transform.localScale = new Vector3(baseScale.x * interpolatedScale, baseScale.y*interpolatedScale, this.transform.localScale.z);
            yield return null;
        }while(currentTime < scaleTime);
    }
}

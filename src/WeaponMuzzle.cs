/*
 * Fires pooled projectiles from this point for the Weapon above it and aims the muzzle. A Fire
 * event starts a delayed shot, and a CheckFire event either shoots or, while a persistent
 * projectile from this muzzle is alive, only re-aims. That persistent projectile is tracked until
 * its Destroyed event clears it, and no new shot leaves until then. Aiming points at a target
 * found by a camera sphere cast in back view or at the nearest opposing aircraft, clamped around
 * baseRotation, which view changes move by lerping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class WeaponMuzzle : MonoBehaviour
{
    /// <summary>
    /// Fraction of the controller's cooldown by which this muzzle delays its shots, from 0 for no
    /// delay to 1 for a full cooldown.
    /// </summary>
    [SerializeField][Range(0f, 1f)] private float fireOffsetMultiplier;
    [SerializeField] private ParticleSystem shootFx;
    /// <summary>
    /// When set, view changes turn the muzzle to the matching view rotation; otherwise it returns
    /// to its rest rotation.
    /// </summary>
    [SerializeField] private bool mustRotate;
    [SerializeField] private Quaternion topViewRotation;
    [SerializeField] private Quaternion sideViewRotation;
    [SerializeField] private Quaternion backViewRotation;

    private AircraftWeaponsController controller;
    private Weapon weapon;
    private ParticleSystem shootFxInstance;
    private Projectile listenedProjectile;
    /// <summary>
    /// Rest rotation that aiming is clamped around and returned to when there is no target;
    /// RotateMuzzle moves it along with each turn.
    /// </summary>
    private Quaternion baseRotation;

    /// <summary>
    /// Aiming may turn at most 60 degrees either way from the rest rotation on the local x and y
    /// axes.
    /// </summary>
    private const float RotationHalfRange = 60f;

    private void Awake()
    {
        controller = GetComponentInParent<AircraftWeaponsController>();
        weapon = GetComponentInParent<Weapon>();

        if (weapon != null)
        {
            // Both handlers come from the parent Weapon and are removed again in OnDestroy.
            weapon.Fire += WeaponFire;
            weapon.CheckFire += CheckPersistentFire;
        }

        if (shootFx != null)
        {
            // One instance under the muzzle is reused for every shot.
            shootFxInstance = Instantiate(shootFx.gameObject, transform).GetComponent<ParticleSystem>();
        }

        // Captured in Awake, not Start, so the serialized local rotation is read before any view
        // rotation runs: a view change can reach ViewChanged before Start.
        baseRotation = transform.localRotation;
        GameCore.CurrentViewChanged += ViewChanged;
    }

    private void Start()
    {
        // Applies the current view at start instead of waiting for the next view change.
        if (mustRotate)
        {
            ViewChanged();
        }
    }

    private void ViewChanged()
    {
        // Unity cannot start a coroutine on an inactive GameObject, so inactive muzzles skip the
        // change.
        if (gameObject.activeInHierarchy)
        {
            if (mustRotate)
            {
                StartCoroutine(RotateMuzzle());
            }
            else
            {
                transform.localRotation = baseRotation;
            }
        }
    }

    private IEnumerator RotateMuzzle()
    {
        // Each run lerps from wherever the muzzle is now, so a new view change can start from a
        // half-turned pose.
        Quaternion startRotation = transform.localRotation;
        Quaternion endRotation;
        float elapsedTime = 0f;

        // While a transition is under way, the target pose comes from the view
        // being entered; otherwise from the current view.
        if (GameCore.CurrentFlightMode == GameCore.View.Transitioning)
        {
            if (GameCore.NextFlightMode == GameCore.View.TopView)
            {
                endRotation = topViewRotation;
            }
            else if (GameCore.NextFlightMode == GameCore.View.SideView)
            {
                endRotation = sideViewRotation;
            }
            else if (GameCore.NextFlightMode == GameCore.View.BackView)
            {
                endRotation = backViewRotation;
            }
            else
            {
                yield break;
            }
        }
        else
        {
            if (GameCore.CurrentFlightMode == GameCore.View.TopView)
            {
                endRotation = topViewRotation;
            }
            else if (GameCore.CurrentFlightMode == GameCore.View.SideView)
            {
                endRotation = sideViewRotation;
            }
            else if (GameCore.CurrentFlightMode == GameCore.View.BackView)
            {
                endRotation = backViewRotation;
            }
            else
            {
                yield break;
            }
        }

        // Quaternion.Lerp clamps its fraction, so with WeaponRotationTime 0.5 the muzzle is 20% of
        // the way at 0.1 seconds and lands exactly on endRotation once the elapsed time passes
        // 0.5.
        while (elapsedTime < GameCore.WeaponRotationTime)
        {
            elapsedTime += Time.deltaTime;
            transform.localRotation = Quaternion.Lerp(startRotation, endRotation, elapsedTime / GameCore.WeaponRotationTime);
            // The rest pose follows the turn, so later aiming clamps around the new view's
            // rotation.
            baseRotation = transform.localRotation;
            yield return null;
        }
    }

    private void CheckPersistentFire()
    {
        // Without a live persistent projectile this fires at once, with no offset delay.
        if (listenedProjectile == null)
        {
            ShootProjectile();
        }
        else
        {
            TryRotateMuzzle(listenedProjectile.Faction);
        }
    }

    private void WeaponFire()
    {
        StartCoroutine(FireWithOffset());
    }

    private IEnumerator FireWithOffset()
    {
        // A missing controller means no delay; a cooldown of 0.4 with a multiplier of 0.5 waits
        // 0.2 seconds.
        float waitTime = (controller?.GetCooldown() ?? 0f) * fireOffsetMultiplier;
        if (waitTime > 0f)
        {
            yield return new WaitForSeconds(waitTime);
        }

        // Checked after the wait, since the weapon can be disabled or destroyed meanwhile.
        if (weapon == null || !weapon.isActiveAndEnabled)
        {
            yield break;
        }

        // A persistent projectile from this muzzle that is still alive blocks the shot.
        if (listenedProjectile == null)
        {
            ShootProjectile();
        }
    }

    private void ShootProjectile()
    {
        // Needs a controller here; a null pool result skips the shot.
        var projectile = controller.GetAvailableProjectileInPool();
        if (projectile != null)
        {
            var trail = projectile.GetComponentInChildren<TrailRenderer>(true);
            var projectileComponent = projectile.GetComponent<Projectile>();

            float softness = controller.ProjectileOffset;
            // Remembered until its Destroyed event, which blocks new shots from both fire paths.
            if (projectileComponent.IsPersistent)
            {
                projectileComponent.Destroyed += Projectile_Destroyed;
                listenedProjectile = projectileComponent;
            }

            // Aims before the transform copy, so the projectile leaves along the aimed direction.
            TryRotateMuzzle(projectileComponent.Faction);

            projectile.transform.position = transform.position;
            projectile.transform.rotation = transform.rotation;

            if (softness > 0f)
            {
                // Float Random.Range includes both ends, so softness 0.1 shifts localPosition x
                // and y each by -0.1 to 0.1; z stays.
                float offsetX = UnityEngine.Random.Range(-softness, softness);
                float offsetY = UnityEngine.Random.Range(-softness, softness);
                projectile.transform.localPosition += new Vector3(offsetX, offsetY, 0f);
            }

            projectileComponent.MuzzleTransform = transform;

            if (trail != null)
            {
                // Clearing the trail stops a reused projectile from drawing a line from where it
                // last was.
                trail.Clear();
            }

            // Activated only after position, rotation and trail are set.
            projectile.SetActive(true);

            // An effect already playing is left running rather than played again.
            if (shootFxInstance != null && !shootFxInstance.isPlaying)
            {
                shootFxInstance.Play(false);
            }
        }
    }

    protected void TryRotateMuzzle(GameCore.Faction faction)
    {
        // Melee weapons are never aimed.
        if (controller.IsMelee)
        {
            return;
        }

        // Player muzzles in back view aim along a camera ray: through (0.5, 0.45) of the viewport
        // when GameCore.TargetVisible is set, else through the screen position of the parent
        // AircraftBody.
        if (GameCore.CurrentFlightMode == GameCore.View.BackView && faction == GameCore.Faction.Player)
        {
            Camera mainCamera = Camera.main;
            Vector3 viewportPos = GameCore.TargetVisible ? new Vector3(.5f, .45f, 0) : mainCamera.WorldToViewportPoint(GetComponentInParent<AircraftBody>().transform.position);
            Ray mouseRay = mainCamera.ViewportPointToRay(viewportPos);
            // A 1.5-unit sphere cast up to 1000 units catches targets near the ray, not only on
            // it.
            RaycastHit[] hits = Physics.SphereCastAll(mouseRay, 1.5f, 1000f);

            if (hits.Length > 0)
            {
                Vector3 hitPoint = Vector3.zero;
                float hitDistance = float.MaxValue;
                GameObject target = null;

                foreach (var hit in hits)
                {
                    // Each hit is resolved to an AircraftPart, preferring the rigidbody's object,
                    // then to an Obstacle; hits with neither are skipped.
                    var hitted = hit.rigidbody?.GetComponent<AircraftPart>() ?? hit.collider.GetComponent<AircraftPart>() as Component;
                    if (hitted == null)
                    {
                        hitted = hit.rigidbody?.GetComponent<Obstacle>() ?? hit.collider.GetComponent<Obstacle>();
                    }

                    if (hitted == null)
                    {
                        continue;
                    }
                    else if (hitted.GetType() == typeof(AircraftPart))
                    {
                        // The exact type test swaps a plain AircraftPart for its parent
                        // AircraftBody; an object whose type derives from AircraftPart is kept as
                        // it is.
                        hitted = hitted.GetComponentInParent<AircraftBody>();
                    }

                    var sel = hitted.GetComponentInParent<FactionSelector>();

                    // Keeps the nearest hit that has a FactionSelector whose faction is not
                    // Player.
                    if (sel != null && sel.Faction != GameCore.Faction.Player && hit.distance < hitDistance)
                    {
                        hitPoint = hit.point;
                        hitDistance = hit.distance;
                        target = hitted.gameObject;
                    }
                }

                // A distance still at float.MaxValue means no enemy was hit, so the muzzle falls
                // back to its rest rotation.
                if (hitDistance != float.MaxValue)
                {
                    SetLook(target.transform);
                    return;
                }

                transform.localRotation = baseRotation;
            }
            else
            {
                transform.localRotation = baseRotation;
            }
        }
        else if (controller.FaceNearestEnemy)
        {
            // Player aims at Enemy and Enemy at Player; any other faction leaves None, skips the
            // search and returns the muzzle to rest.
            GameCore.Faction targetFaction = GameCore.Faction.None;
            Vector3 weaponPos = transform.position;

            AircraftBody enemyAc = null;
            float minDist = float.MaxValue;

            if (faction == GameCore.Faction.Player)
            {
                targetFaction = GameCore.Faction.Enemy;
            }
            else if (faction == GameCore.Faction.Enemy)
            {
                targetFaction = GameCore.Faction.Player;
            }

            if (targetFaction != GameCore.Faction.None)
            {
                // Linear scan over every instanced aircraft, comparing the distance from the
                // muzzle to each target's first AircraftBody child.
                foreach (var acraf in GameCore.InstancedAircrafts)
                {
                    var sel = acraf.GetComponent<FactionSelector>();

                    // Skips aircraft not of the target faction and those without a FactionSelector.
                    if (sel == null || sel.Faction != targetFaction) continue;

                    var ac = acraf.GetComponentInChildren<AircraftBody>();
                    Vector3 dist = ac.transform.position - weaponPos;
                    if (dist.magnitude < minDist)
                    {
                        enemyAc = ac;
                        minDist = dist.magnitude;
                    }
                }
            }

            if (enemyAc != null)
            {
                SetLook(enemyAc.transform);
            }
            else
            {
                transform.localRotation = baseRotation;
            }
        }
    }

    private void SetLook(Transform target)
    {
        // LookAt sets the world rotation; the local Euler angles are then clamped on x and y while
        // z keeps LookAt's value.
        transform.LookAt(target);

        Vector3 eulerLocalOrientation = transform.localRotation.eulerAngles;
        // The clamp is centred on the Euler angles of the rest rotation.
        eulerLocalOrientation.x = ClampedRotation(baseRotation.eulerAngles.x, eulerLocalOrientation.x);
        // With base y 0 and a looked-at y of 100, the delta is clamped to 60, giving y 60.
        eulerLocalOrientation.y = ClampedRotation(baseRotation.eulerAngles.y, eulerLocalOrientation.y);
        transform.localRotation = Quaternion.Euler(eulerLocalOrientation);
    }

    private float ClampedRotation(float baseVal, float targetVal)
    {
        // Wraps the difference into -180..180 before clamping, so 350 against 10 gives -20, not
        // 340, and 10 against 350 gives 20.
        float delta = Mathf.Clamp((targetVal - baseVal + 540) % 360 - 180, -RotationHalfRange, RotationHalfRange);
        // C# % keeps the sign, so base 10 with delta -20 returns -10, which Quaternion.Euler
        // treats like 350.
        return (baseVal + delta) % 360;
    }

    private void Projectile_Destroyed()
    {
        // Unsubscribes before clearing, so the next Fire or CheckFire shoots again.
        if (listenedProjectile != null)
        {
            listenedProjectile.Destroyed -= Projectile_Destroyed;
        }

        listenedProjectile = null;

        // The shot effect is stopped together with the end of the persistent projectile.
        if (shootFxInstance != null && shootFxInstance.isPlaying)
        {
            shootFxInstance.Stop();
        }
    }

    private void OnDestroy()
    {
        if (weapon != null)
        {
            weapon.Fire -= WeaponFire;
            weapon.CheckFire -= CheckPersistentFire;
        }

        // GameCore's event is reached through the type and outlives this muzzle, so it is
        // unsubscribed here.
        GameCore.CurrentViewChanged -= ViewChanged;
    }
}

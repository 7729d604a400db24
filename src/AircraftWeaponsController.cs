/*
 * Drives one weapon slot of an aircraft, primary or secondary. On each input handler change,
 * Initialize re-reads the slot's settings from the aircraft, restarts the cooldown and subscribes
 * RequestFire to the matching fire event. RequestFire raises Fire when out of cooldown, counts
 * bullets when the weapon must reload and restarts the cooldown; the shooting itself is left to
 * Fire's subscribers. Projectiles are pooled in a separate top-level container, filled in batches
 * on demand and told to destroy itself when this controller is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Classe responsável por gerenciar os tiros das armas
public class AircraftWeaponsController : AircraftPart
{
    public AircraftWeaponData.WeaponSlot Slot;

    /// <summary>
    /// Returns 1 once the cooldown is over, otherwise the elapsed share. Example: a 0.5 s cooldown
    /// fired 0.2 s ago gives 0.4. GetCooldown is read at call time, so the reload extra time counts
    /// while the magazine is empty.
    /// </summary>
    public float FireCharge
    {
        get { return fireCooldownEndTime < Time.time ? 1f : (Time.time - lastFireTime) / GetCooldown(); }
    }
    public float BulletsPercentage
    {
        // Weapons with no magazine size report 0, which avoids a division by zero.
        get { return maxBullets > 0 ? (float)bulletsLeft / maxBullets : 0;  }
    }
    public float ProjectileOffset
    {
        get { return GetProjectileSpawnOffset(); }
    }
    public bool IsInCooldown
    {
        get
        {
            return Time.time < fireCooldownEndTime;
        }
    }
    public bool FaceNearestEnemy
    {
        get { return faceNearestEnemy; }
    }
    public bool IsMelee
    {
        get { return isMelee; }
    }
    protected ProjectileData projectileData;
    protected GameObject projectilesContainer;

    protected float fireCooldownEndTime;
    protected float lastFireTime;

    protected bool mustReload;
    protected bool faceNearestEnemy;
    protected bool isMelee;
    protected int maxBullets;
    protected int bulletsLeft;
    protected int weaponsAmount;

    public event System.Action Fire;
    public event System.Action CheckPersistentFire;
    public event System.Action CheckUpdateSkin;

    /// <summary>
    /// For enemies, skinning is left to CheckUpdateSkin subscribers instead of swapping a single
    /// material.
    /// </summary>
    protected override void UpdateSkin()
    {
        if (inputHandler != null
            && inputHandler is EnemyInputHandler)
        {
            CheckUpdateSkin?.Invoke();
        }
    }
    protected void Start()
    {
        // The container is created without a parent, so it outlives this hierarchy until OnDestroy
        // asks it to go.
        projectilesContainer = new GameObject(aircraft?.Data.Name + "'s " + (Slot == AircraftWeaponData.WeaponSlot.Primary ? "Primary" : "Secondary") + " Projectiles");
        projectilesContainer.AddComponent<ProjectilesContainer>();

        SetActiveWeapons(weaponsAmount);
    }

    /// <summary>
    /// Copies the slot's settings from the aircraft; a slot that is neither primary nor secondary
    /// keeps its previous values. Because the magazine refill and cooldown restart also happen
    /// here, every handler change reloads the weapon and blocks firing for one cooldown.
    /// </summary>
    protected void Initialize()
    {
        if(aircraft == null)
        {
            return;
        }

        if (Slot == AircraftWeaponData.WeaponSlot.Primary)
        {
            projectileData = aircraft.PrimaryWeaponProjectile;
            mustReload = aircraft.PrimaryWeaponMustReload;
            maxBullets = aircraft.PrimaryWeaponBullets;
            weaponsAmount = aircraft.PrimaryWeaponsAmount;
            faceNearestEnemy = aircraft.PrimaryWeaponFaceNearestEnemy;
            isMelee = aircraft.PrimaryWeaponIsMelee;

            // Runs on every handler change, so the earlier subscription is removed first.
            aircraft.PrimaryWeaponsAmountChanged -= SetActiveWeapons;
            aircraft.PrimaryWeaponsAmountChanged += SetActiveWeapons;
        }
        else if (Slot == AircraftWeaponData.WeaponSlot.Secondary)
        {
            projectileData = aircraft.SecondaryWeaponProjectile;
            mustReload = aircraft.SecondaryWeaponMustReload;
            maxBullets = aircraft.SecondaryWeaponBullets;
            weaponsAmount = aircraft.SecondaryWeaponsAmount;
            faceNearestEnemy = aircraft.SecondaryWeaponFaceNearestEnemy;
            isMelee = aircraft.SecondaryWeaponIsMelee;

            aircraft.SecondaryWeaponsAmountChanged -= SetActiveWeapons;
            aircraft.SecondaryWeaponsAmountChanged += SetActiveWeapons;
        }

        bulletsLeft = maxBullets;
        SetCooldownEndTime();
        SetActiveWeapons(weaponsAmount);
    }
    /// <summary>
    /// Shows each child weapon whose WeaponIndex is at most amount and hides the rest. With amount
    /// 2, indices 1 and 2 are shown and 3 is hidden. Children without a WeaponContainer are left
    /// alone.
    /// </summary>
    protected void SetActiveWeapons(int amount)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject childGameObject = transform.GetChild(i).gameObject;
            WeaponContainer weaponContainer = childGameObject?.GetComponent<WeaponContainer>();
            if (weaponContainer != null)
            {
                childGameObject.SetActive(weaponContainer.WeaponIndex <= amount);
            }
        }
    }
    protected virtual void SetCooldownEndTime()
    {
        lastFireTime = Time.time;
        fireCooldownEndTime = lastFireTime + GetCooldown();
    }
    /// <summary>
    /// Returns the base cooldown, plus the reload extra time when the magazine is empty on a weapon
    /// that must reload: 0.3 + 2 = 2.3 s. RequestFire decrements bullets before restarting the
    /// cooldown, so the shot that empties the magazine gets the longer wait.
    /// </summary>
    public float GetCooldown()
    {
        if (Slot == AircraftWeaponData.WeaponSlot.Primary)
        {
            return aircraft.PrimaryWeaponCooldown + (bulletsLeft == 0 && aircraft.PrimaryWeaponMustReload ? aircraft.PrimaryWeaponReloadExtraTime : 0);
        }
        else if (Slot == AircraftWeaponData.WeaponSlot.Secondary)
        {
            return aircraft.SecondaryWeaponCooldown + (bulletsLeft == 0 && aircraft.SecondaryWeaponMustReload ? aircraft.SecondaryWeaponReloadExtraTime : 0);
        }
        return GameCore.MinWeaponCooldown;
    }
    public float GetProjectileSpawnOffset()
    {
        if (Slot == AircraftWeaponData.WeaponSlot.Primary)
        {
            return aircraft.PrimaryWeaponOffset;
        }
        else if (Slot == AircraftWeaponData.WeaponSlot.Secondary)
        {
            return aircraft.SecondaryWeaponOffset;
        }
        return 0;
    }

    protected override void StartListeningToInputHandlerEvents()
    {
        // Initialize runs even when the new handler is null, so the settings still follow the
        // aircraft.
        Initialize();
        if (inputHandler != null)
        {
            if (Slot == AircraftWeaponData.WeaponSlot.Primary)
            {
                inputHandler.PrimaryFireActivate += RequestFire;
            }
            else if (Slot == AircraftWeaponData.WeaponSlot.Secondary)
            {
                inputHandler.SecondaryFireActivate += RequestFire;
            }
        }
    }
    protected override void StopListeningToInputHandlerEvents()
    {
        if(inputHandler != null)
        {
            if (Slot == AircraftWeaponData.WeaponSlot.Primary)
            {
                inputHandler.PrimaryFireActivate -= RequestFire;
            }
            else if (Slot == AircraftWeaponData.WeaponSlot.Secondary)
            {
                inputHandler.SecondaryFireActivate -= RequestFire;
            }
        }
    }

    /// <summary>
    /// Without Fire subscribers, a request is dropped and neither bullets nor cooldown change.
    /// During cooldown, only persistent projectiles react: CheckPersistentFire is raised and the
    /// cooldown restarts, so held input keeps the weapon in cooldown.
    /// </summary>
    protected virtual void RequestFire()
    {
        if(Fire == null)
        {
            return;
        }

        if (IsInCooldown)
        {
            if (projectileData.IsPersistent)
            {
                CheckPersistentFire?.Invoke();
                SetCooldownEndTime();
            }
            return;
        }

        Fire?.Invoke();

        // The reload coroutine starts before the cooldown restarts and reads GetCooldown while
        // bullets are 0. The magazine therefore refills when the longer cooldown ends.
        if (mustReload)
        {
            bulletsLeft--;
            if(bulletsLeft <= 0)
            {
                StartCoroutine(ReloadBullets());
            }
        }

        SetCooldownEndTime();
    }

    /// <summary>
    /// Waits for the cooldown measured at its start, then refills the magazine to maxBullets.
    /// </summary>
    protected IEnumerator ReloadBullets()
    {
        float t1 = 0;
        float t2 = GetCooldown();
        while(t1 < t2)
        {
            t1 += Time.deltaTime;
            yield return null;
        }
        bulletsLeft = maxBullets;
    }

    // Mecanismo de pooling dos projéteis
    public GameObject GetAvailableProjectileInPool()
    {
        if (projectilesContainer == null)
        {
            return null;
        }

        GameObject availableProjectile = null;
        int i = 0;
        while (i < projectilesContainer.transform.childCount && availableProjectile == null)
        {
            GameObject g = projectilesContainer.transform.GetChild(i).gameObject;
            if (!g.activeInHierarchy)
            {
                availableProjectile = g;
            }
            i++;
        }
        if(availableProjectile == null)
        {
            FillPool();
            return GetAvailableProjectileInPool();
        }
        return availableProjectile;
    }
    /// <summary>
    /// Adds the slot's pool fill size of projectile copies under the container, each given this
    /// owner, the slot and the data. Without projectile data or a prefab, it adds one inactive
    /// empty placeholder instead, so the repeated search in GetAvailableProjectileInPool finds it
    /// and stops.
    /// </summary>
    private void FillPool()
    {
        int amountToFill = 1;
        Projectile.OwnerType ownerType = Projectile.OwnerType.Primary;
        if(projectileData == null || projectileData.GameObject == null)
        {
            GameObject noProj = new GameObject("Missing " + (projectileData == null ? "Projectile Data" : "Projectile GameObject")) { transform = { parent = projectilesContainer.transform } };
            noProj.SetActive(false);
            return;
        }

        if (Slot == AircraftWeaponData.WeaponSlot.Primary)
        {
            amountToFill = aircraft.PrimaryWeaponPoolFillSize;
            ownerType = Projectile.OwnerType.Primary;
        }
        else if (Slot == AircraftWeaponData.WeaponSlot.Secondary)
        {
            amountToFill = aircraft.SecondaryWeaponPoolFillSize;
            ownerType = Projectile.OwnerType.Secondary;
        }

        for(int i = 0; i < amountToFill; i++)
        {
            GameObject newObject = Instantiate(projectileData.GameObject);
            newObject.GetComponent<Projectile>().SetOwnerData(gameObject, ownerType, projectileData);
            newObject.transform.parent = projectilesContainer.transform;
        }
    }

    /// <summary>
    /// Removes the amount handler that Initialize subscribed, then hands the top-level projectile
    /// container its destruction request.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (aircraft != null)
        {
            if (Slot == AircraftWeaponData.WeaponSlot.Primary)
            {
                aircraft.PrimaryWeaponsAmountChanged -= SetActiveWeapons;
            }
            else if (Slot == AircraftWeaponData.WeaponSlot.Secondary)
            {
                aircraft.SecondaryWeaponsAmountChanged -= SetActiveWeapons;
            }
        }

        if (projectilesContainer != null)
        {
            projectilesContainer.GetComponent<ProjectilesContainer>()?.RequireDestruction();
        }
    }
}

/*
 * Fires a staggered fan of pooled projectiles as a special. The pool is a separate, unparented
 * GameObject with one child per projectile slot. Each activation first tops up or trims that pool
 * to SpecialFireProjectilesCount, then starts one coroutine per slot that waits index times the
 * cooldown, aims the matching child and activates it; the last slot ends the special. On
 * destruction the pool is handed to ProjectilesContainer so launched projectiles can finish first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpecialFireFrenzy : SpecialAction
{
    private List<ProjectileData> projectilesData => aircraft?.SpecialFireProjectiles;

    private GameObject projectilesContainer;

    private void Start()
    {
        projectilesContainer = new GameObject(aircraft?.Data.Name + "'s Special Projectiles");
        projectilesContainer.AddComponent<ProjectilesContainer>();
    }

    protected override void ActivateSpecial(GameCore.View view)
    {
        // Positive means slots are missing and negative means surplus: 6 wanted with 4 pooled
        // gives 2 new ones, each built from a randomly chosen ProjectileData.
        int newProjectiles = aircraft.SpecialFireProjectilesCount - projectilesContainer.transform.childCount;
        int projectilesDataIndex = 0;

        if(newProjectiles > 0)
        {
            for(; newProjectiles > 0; newProjectiles--)
            {
                projectilesDataIndex = UnityEngine.Random.Range(0, projectilesData.Count);
                FillPool(projectilesData[projectilesDataIndex]);
            }
        }
        else if(newProjectiles < 0)
        {
            for(; newProjectiles < 0; newProjectiles++)
            {
                // Surplus children are removed at random positions rather than from the end.
                projectilesDataIndex = UnityEngine.Random.Range(0, projectilesContainer.transform.childCount);
                Destroy(projectilesContainer.transform.GetChild(projectilesDataIndex).gameObject);
            }
        }

        for (int i = 0; i < aircraft.SpecialFireProjectilesCount; i++)
        {
            StartCoroutine(FireProjectile(i, view));
        }
    }

    private IEnumerator FireProjectile(int index, GameCore.View view)
    {
        // Slot 0 waits zero time and slot 3 waits three cooldowns, which staggers the volley.
        yield return new WaitForSeconds(index * aircraft.SpecialFireCooldown);

        Vector3 rotationOffset = Vector3.zero;
        GameObject projectile = projectilesContainer.transform.GetChild(index).gameObject;

        // A special that ended meanwhile, or a slot that was destroyed, stops this shot.
        if(! isActive || projectile == null)
        {
            yield break;
        }

        if(view == GameCore.View.TopView || view == GameCore.View.BackView)
        {
            // Slot 0 flies straight; odd slots fan to the positive side and even slots to the
            // negative, widening every two slots (index / 2 is integer division). With an area of
            // 60 and 5 projectiles the step is 12: slot 1 gets +12, slot 2 -12, slot 3 +24, slot 4
            // -24.
            if(index != 0)
            {
                if((index % 2) == 0)
                {
                    rotationOffset = new Vector3(0, -aircraft.SpecialFireAreaOfEffect / aircraft.SpecialFireProjectilesCount * (index / 2), 0);
                }
                else
                {
                    rotationOffset = new Vector3(0, aircraft.SpecialFireAreaOfEffect / aircraft.SpecialFireProjectilesCount * (index / 2 + 1), 0);
                }
            }
        }
        else if(view == GameCore.View.SideView)
        {
            // In the side view the same fan spreads around the X axis instead of Y.
            if(index != 0)
            {
                if((index % 2) == 0)
                {
                    rotationOffset = new Vector3(-aircraft.SpecialFireAreaOfEffect / aircraft.SpecialFireProjectilesCount * (index / 2), 0, 0);
                }
                else
                {
                    rotationOffset = new Vector3(aircraft.SpecialFireAreaOfEffect / aircraft.SpecialFireProjectilesCount * (index / 2 + 1), 0, 0);
                }
            }
        }

        projectile.transform.position = transform.position;
        projectile.transform.rotation = transform.rotation * Quaternion.Euler(rotationOffset);
        projectile.SetActive(true);

        // With a positive cooldown the last slot has the longest wait, so when it fires the volley
        // is complete and Deactivate ends the special.
        if(index == (aircraft.SpecialFireProjectilesCount - 1))
        {
            Deactivate();
        }
    }

    private void FillPool(ProjectileData projectileData)
    {
        int instancesCount = 1;
        if(projectileData == null || projectileData.GameObject == null)
        {
            // Missing data still adds an inactive placeholder child, so the child count keeps
            // matching the wanted count and every coroutine's index finds a child.
            new GameObject("Missing " + (projectileData == null ? "Projectile Data" : "Projectile GameObject"))
            {
                transform =
                {
                    parent = projectilesContainer.transform
                }
            }.SetActive(false);
            return;
        }

        for (int i = 0; i < instancesCount; i++)
        {
            GameObject instance = Instantiate(projectileData.GameObject);
            // Each instance is tagged with this object as owner and the Special owner type before
            // it is parented into the pool.
            instance.GetComponent<Projectile>().SetOwnerData(gameObject, Projectile.OwnerType.Special, projectileData);
            instance.transform.parent = projectilesContainer.transform;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        if(projectilesContainer != null)
        {
            projectilesContainer.GetComponent<ProjectilesContainer>()?.RequireDestruction();
        }
    }
}

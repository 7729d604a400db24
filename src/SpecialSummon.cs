/*
 * Summons two support aircraft beside this one for a limited time. Spawn plays two spawn effects,
 * then waits half the effect's particle duration so the aircraft appear mid-effect. It then builds
 * each support as a child holder, fills it from the summon aircraft data, raises its part levels,
 * places it by view, and gives it an automated input handler and this aircraft's faction. After
 * SpecialSummonDuration it calls Deactivate, whose Despawn replays the effect at each support and
 * destroys both holders.
 */
using System.Collections;
using UnityEngine;

public class SpecialSummon : SpecialAction
{
    private GameObject supportInstance1;
    private GameObject supportInstance2;

    protected override void ActivateSpecial(GameCore.View view)
    {
        StartCoroutine(Spawn(view));
    }

    private IEnumerator Spawn(GameCore.View view)
    {
        // The duration is read from the effect prefab's ParticleSystem and falls back to 0 when
        // any link is missing, which skips the wait.
        float effectDuration = (aircraft?.SpecialSummonSpawnEffect?.GetComponent<ParticleSystem>()?.main.duration) ?? 0;

        if(aircraft?.SpecialSummonSpawnEffect != null)
        {
            if(view == GameCore.View.TopView || view == GameCore.View.BackView)
            {
                // Top and back views put effects left and right of this aircraft and the side view
                // above and below, matching where the supports are placed later.
                Instantiate(aircraft.SpecialSummonSpawnEffect, transform.position + Vector3.left * aircraft.SpecialSummonSpawnDistance, transform.rotation, transform);
                Instantiate(aircraft.SpecialSummonSpawnEffect, transform.position + Vector3.right * aircraft.SpecialSummonSpawnDistance, transform.rotation, transform);
            }
            else if(view == GameCore.View.SideView)
            {
                Instantiate(aircraft.SpecialSummonSpawnEffect, transform.position + Vector3.up * aircraft.SpecialSummonSpawnDistance, transform.rotation, transform);
                Instantiate(aircraft.SpecialSummonSpawnEffect, transform.position + Vector3.down * aircraft.SpecialSummonSpawnDistance, transform.rotation, transform);
            }
        }

        if(effectDuration > 0)
        {
            // A 2 second effect delays the supports by 1 second.
            yield return new WaitForSeconds(effectDuration / 2);
        }

        // Create supportInstance1
        {
            supportInstance1 = new GameObject(aircraft.SpecialSummonAircraft.Name + "_1");
            // Rotation and scale are set on the fresh holder before parenting. Assigning
            // transform.parent keeps world values, so the holder keeps this aircraft's rotation
            // and the summon scale in world space.
            supportInstance1.transform.rotation = transform.rotation;
            supportInstance1.transform.localScale *= aircraft.SpecialSummonScale;
            supportInstance1.transform.parent = transform;
            // Level modifiers are set only after Instantiate fills the holder, because the
            // Aircraft component is looked up among the holder's children.
            aircraft.SpecialSummonAircraft.Instantiate(supportInstance1);

            Aircraft aircraftInstance = supportInstance1.GetComponentInChildren<Aircraft>();
            aircraftInstance.BodyLevelModifier = aircraft.SpecialSummonLevel;
            aircraftInstance.WingsLevelModifier = aircraft.SpecialSummonLevel;
            aircraftInstance.PrimaryWeaponLevelModifier = aircraft.SpecialSummonLevel;
            aircraftInstance.SecondaryWeaponLevelModifier = aircraft.SpecialSummonLevel;
            aircraftInstance.ShieldLevelModifier = aircraft.SpecialSummonLevel;
        }

        // Create supportInstance2
        {
            supportInstance2 = new GameObject(aircraft.SpecialSummonAircraft.Name + "_2");
            supportInstance2.transform.rotation = transform.rotation;
            supportInstance2.transform.localScale *= aircraft.SpecialSummonScale;
            supportInstance2.transform.parent = transform;
            aircraft.SpecialSummonAircraft.Instantiate(supportInstance2);

            Aircraft aircraftInstance = supportInstance2.GetComponentInChildren<Aircraft>();
            aircraftInstance.BodyLevelModifier = aircraft.SpecialSummonLevel;
            aircraftInstance.WingsLevelModifier = aircraft.SpecialSummonLevel;
            aircraftInstance.PrimaryWeaponLevelModifier = aircraft.SpecialSummonLevel;
            aircraftInstance.SecondaryWeaponLevelModifier = aircraft.SpecialSummonLevel;
            aircraftInstance.ShieldLevelModifier = aircraft.SpecialSummonLevel;
        }

        // Position them properly
        if(view == GameCore.View.TopView || view == GameCore.View.BackView)
        {
            // Positions are set in world space after parenting; for any other view they are left
            // unset.
            supportInstance1.transform.position = transform.position + Vector3.left * aircraft.SpecialSummonSpawnDistance;
            supportInstance2.transform.position = transform.position + Vector3.right * aircraft.SpecialSummonSpawnDistance;
        }
        else if(view == GameCore.View.SideView)
        {
            supportInstance1.transform.position = transform.position + Vector3.up * aircraft.SpecialSummonSpawnDistance;
            supportInstance2.transform.position = transform.position + Vector3.down * aircraft.SpecialSummonSpawnDistance;
        }

        // Set the AI and Faction to them
        {
            // Each support gets its own AutomatedInputHandler built from the summon data's move,
            // primary, secondary and shield AIs, with the last two arguments null.
            AutomatedInputHandler handler1 = supportInstance1.AddComponent<AutomatedInputHandler>();
            AutomatedInputHandler handler2 = supportInstance2.AddComponent<AutomatedInputHandler>();
            handler1.SetAI(aircraft.SpecialSummonAircraft.MoveAI, aircraft.SpecialSummonAircraft.PrimaryFireAI,
                aircraft.SpecialSummonAircraft.SecondaryFireAI, aircraft.SpecialSummonAircraft.ShieldAI, null, null);
            handler2.SetAI(aircraft.SpecialSummonAircraft.MoveAI, aircraft.SpecialSummonAircraft.PrimaryFireAI,
                aircraft.SpecialSummonAircraft.SecondaryFireAI, aircraft.SpecialSummonAircraft.ShieldAI, null, null);

            FactionSelector selector1 = supportInstance1.AddComponent<FactionSelector>();
            FactionSelector selector2 = supportInstance2.AddComponent<FactionSelector>();
            // Both supports take this aircraft's faction as it stands at summon time.
            selector1.Faction = aircraft.Faction;
            selector2.Faction = aircraft.Faction;
        }

        // If the special ends early, Deactivate stops this coroutine, so the wait only completes
        // for a full summon.
        yield return new WaitForSeconds(aircraft.SpecialSummonDuration);

        Deactivate();
    }

    private void Despawn()
    {
        // Despawn effects are parented to this aircraft and played at each support's last position
        // before the holders are destroyed; supports already gone are skipped.
        if(aircraft?.SpecialSummonSpawnEffect != null)
        {
            if(supportInstance1 != null)
            {
                Instantiate(aircraft.SpecialSummonSpawnEffect, supportInstance1.transform.position, supportInstance1.transform.rotation, transform);
            }

            if(supportInstance2 != null)
            {
                Instantiate(aircraft.SpecialSummonSpawnEffect, supportInstance2.transform.position, supportInstance2.transform.rotation, transform);
            }
        }

        if(supportInstance1 != null)
        {
            Destroy(supportInstance1);
        }

        if(supportInstance2 != null)
        {
            Destroy(supportInstance2);
        }
    }

    public override void Deactivate()
    {
        // The guard keeps Despawn from running again, e.g. when OnDestroy calls this after the
        // timer already ended the special.
        if(! isActive)
        {
            return;
        }

        base.Deactivate();
        Despawn();
    }
}

/*
 * Makes the aircraft invulnerable for a set time, shown by swapping body and wing materials. Awake
 * caches the mesh renderers under the aircraft body and wings together with their shared
 * materials. Activation swaps in the invincibility material, sets the Health flag and heals, then
 * waits the duration. Deactivate then restores the cached materials and clears the flag.
 */
using System.Collections;

using UnityEngine;

public class SpecialInvincibility : SpecialAction
{
    private MeshRenderer[] bodyRenderer;
    private MeshRenderer[] wingsRenderer;
    private Material[] bodyMaterial;
    private Material[] wingsMaterial;

    protected override void Awake()
    {
        base.Awake();

        AircraftBody aircraftBody = aircraft?.GetComponentInChildren<AircraftBody>();
        AircraftWings aircraftWings = aircraftBody?.WingsContainer?.GetComponentInChildren<AircraftWings>();

        // Without an aircraft, body or wings the arrays are empty, so the swap and restore loops
        // do nothing.
        bodyRenderer = aircraftBody?.GetComponentsInChildren<MeshRenderer>() ?? new MeshRenderer[0];
        wingsRenderer = aircraftWings?.GetComponentsInChildren<MeshRenderer>() ?? new MeshRenderer[0];

        bodyMaterial = new Material[bodyRenderer.Length];
        for(int i = 0; i < bodyMaterial.Length; i++)
        {
            bodyMaterial[i] = bodyRenderer[i].sharedMaterial;
        }

        wingsMaterial = new Material[wingsRenderer.Length];
        for(int i = 0; i < wingsMaterial.Length; i++)
        {
            wingsMaterial[i] = wingsRenderer[i].sharedMaterial;
        }
    }

    protected override void ActivateSpecial(GameCore.View view)
    {
        StartCoroutine(Activate());
    }

    private IEnumerator Activate()
    {
        for(int i = 0; i < bodyMaterial.Length; i++)
        {
            bodyRenderer[i].material = aircraft.SpecialInvincibilityMaterial;
        }

        for(int i = 0; i < wingsMaterial.Length; i++)
        {
            wingsRenderer[i].material = aircraft.SpecialInvincibilityMaterial;
        }

        // The base class fetched Health just before ActivateSpecial, so this is null only when no
        // Health exists above this object.
        if(health != null)
        {
            health.IsInvulnerableByEffect = true;
            health.AlterHealth(aircraft.SpecialInvincibilityHealValue, false, GameCore.Faction.None);
        }

        yield return new WaitForSeconds(aircraft.SpecialInvincibilityDuration);

        Deactivate();
    }

    public override void Deactivate()
    {
        // Deactivate can come from the timer, the Dead event and OnDestroy; the guard makes the
        // restore run once per activation.
        if(! isActive)
        {
            return;
        }

        base.Deactivate();

        for(int i = 0; i < bodyMaterial.Length; i++)
        {
            bodyRenderer[i].material = bodyMaterial[i];
        }

        for(int i = 0; i < wingsMaterial.Length; i++)
        {
            wingsRenderer[i].material = wingsMaterial[i];
        }

        if(health != null)
        {
            health.IsInvulnerableByEffect = false;
        }
    }
}

/*
 * Spawns a ModifierEffect on the aircraft body and keeps the special active while that effect
 * object exists, polling once a frame. When the effect is gone the special deactivates, and an
 * early Deactivate disables the effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpecialPowerUp : SpecialAction
{
    private ModifierEffect effect;

    protected override void ActivateSpecial(GameCore.View view)
    {
        AircraftBody body = aircraft.GetComponentInChildren<AircraftBody>();
        // If the result is not a ModifierEffect the cast gives null, and the poll ends the special
        // at once.
        effect = aircraft.SpecialPowerUpEffect.Instantiate(body.gameObject, aircraft.SpecialActionLevel, aircraft.Faction) as ModifierEffect;

        StartCoroutine(CheckEffectActive());
    }

    private IEnumerator CheckEffectActive()
    {
        while(effect != null)
        {
            yield return null;
        }

        Deactivate();
    }

    public override void Deactivate()
    {
        if(! isActive)
        {
            return;
        }

        base.Deactivate();

        if(effect != null)
        {
            effect.gameObject.SetActive(false);
        }
    }
}

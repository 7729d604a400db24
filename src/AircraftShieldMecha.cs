/*
 * Ties the shield to a mecha body's action and animator. ActivateShield marks the body as
 * Shielding before the base checks run. Update sets the action back to Idle once the shield is
 * Deactive or Cooling again. AnimateShield sets the animator's Shielding bool from the state
 * before the base animation changes it, then starts the base animation as its own coroutine.
 */
using System.Collections;
using UnityEngine;

public class AircraftShieldMecha : AircraftShield
{
    private AircraftBodyMecha body;
    private Animator animator;

    protected override void Awake()
    {
        base.Awake();
        // Without a mecha body and its animator, ActivateShield never gets past its checks.
        body = GetComponentInParent<AircraftBodyMecha>();
        animator = body?.GetComponent<Animator>();
    }

    protected override void Update()
    {
        base.Update();

        if(body == null || animator == null)
        {
            return;
        }

        if(body.CurrentAction == AircraftBodyMecha.MechaAction.Shielding)
        {
            if (
                    shieldState == ShieldState.Deactive
                    || shieldState == ShieldState.Cooling)
            {
                body.CurrentAction = AircraftBodyMecha.MechaAction.Idle;
            }
        }
    }

    protected override void ActivateShield()
    {
        // The action is set before the checks, only on a body with an animator, so the last
        // condition never blocks on its own and no body is left Shielding without a shield.
        if (body != null && animator != null)
        {
            body.CurrentAction = AircraftBodyMecha.MechaAction.Shielding;
        }

        if (body == null || animator == null || body.CurrentAction != AircraftBodyMecha.MechaAction.Shielding)
        {
            return;
        }
        base.ActivateShield();
    }

    protected override IEnumerator AnimateShield(bool cooldown = false)
    {
        if (
            shieldState == ShieldState.Deactive
            || shieldState == ShieldState.Cooling)
        {
            animator.SetBool("Shielding", true);
        }
        else if (shieldState == ShieldState.Active)
        {
            animator.SetBool("Shielding", false);
        }
        // The base animation runs on its own, while this coroutine only yields once and then ends.
        StartCoroutine(base.AnimateShield(cooldown));
        yield return null;
    }
}

/*
 * Links a weapon slot to the mecha body's single current action and its Animator. RequestFire
 * claims the body for Firing (primary) or Slashing (secondary) only if the body is Idle or already
 * in that action, then sets the matching animator flag and defers to the base firing. Update
 * watches the cooldown. When it ends, Update clears the flag and returns the body to Idle, which
 * frees it for the other slot. While the body is Shielding, a running cooldown clears the flag but
 * leaves the action unchanged. The secondary flag name comes from the aircraft's secondary weapon
 * data.
 */
using UnityEngine;

public class MechaWeaponsController : AircraftWeaponsController
{
    private AircraftBodyMecha body;
    private Animator animator;

    protected override void Awake()
    {
        base.Awake();

        body = GetComponentInParent<AircraftBodyMecha>();   
        animator = body?.GetComponent<Animator>();
    }

    protected virtual void Update()
    {
        // Without a mecha body or its Animator, the body's action is never tracked.
        if (body == null || animator == null) return;

        if (Slot == AircraftWeaponData.WeaponSlot.Primary)
        {
            if (body.CurrentAction == AircraftBodyMecha.MechaAction.Firing && !IsInCooldown)
            {
                animator.SetBool("Firing", false);
                body.CurrentAction = AircraftBodyMecha.MechaAction.Idle;
            }
            else if (body.CurrentAction == AircraftBodyMecha.MechaAction.Shielding && IsInCooldown)
            {
                // During Shielding, the action is left alone so that shielding is not ended by a
                // weapon.
                animator.SetBool("Firing", false);
            }
        }
        else if (Slot == AircraftWeaponData.WeaponSlot.Secondary)
        {
            if (body.CurrentAction == AircraftBodyMecha.MechaAction.Slashing && !IsInCooldown)
            {
                animator.SetBool(SecondaryWeaponAnimationName(), false);
                body.CurrentAction = AircraftBodyMecha.MechaAction.Idle;
            }
            else if (body.CurrentAction == AircraftBodyMecha.MechaAction.Shielding && IsInCooldown)
            {
                animator.SetBool(SecondaryWeaponAnimationName(), false);
            }
        }
    }

    protected override void RequestFire()
    {
        AircraftBodyMecha.MechaAction action = AircraftBodyMecha.MechaAction.Idle;
        string animationParameter = "";

        if (Slot == AircraftWeaponData.WeaponSlot.Primary)
        {
            action = AircraftBodyMecha.MechaAction.Firing;
            animationParameter = "Firing";
        }
        else if (Slot == AircraftWeaponData.WeaponSlot.Secondary)
        {
            action = AircraftBodyMecha.MechaAction.Slashing;
            animationParameter = SecondaryWeaponAnimationName();
        }

        // A body busy with another action, such as Shielding or the other slot's attack, makes the
        // claim fail and the request is dropped below.
        if (body?.CurrentAction == AircraftBodyMecha.MechaAction.Idle)
        {
            body.CurrentAction = action;
        }

        if (body == null || animator == null || body.CurrentAction != action)
        {
            return;
        }

        animator.SetBool(animationParameter, true);
        base.RequestFire();
    }

    string SecondaryWeaponAnimationName()
    {
        // Falls back to an empty name when the secondary weapon is missing or is not mecha data.
        MechaWeaponData data = aircraft?.Data?.SecondaryWeapon as MechaWeaponData;

        if (data == null)
        {
            return "";
        }

        return data.AnimationParameterName;
    }
}

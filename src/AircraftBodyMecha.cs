/*
 * Holds the mecha's current action, which the mecha shield sets. Every frame, the evasion
 * animation is switched off while the action is Slashing.
 */
using UnityEngine;

public class AircraftBodyMecha : AircraftBody
{
    public enum MechaAction { Idle, Firing, Slashing, Shielding }

    public MechaAction CurrentAction;

    private float firingUntil;

    protected override void Awake()
    {
        base.Awake();
    }

    protected virtual void Update()
    {
        animateEvasion = CurrentAction != MechaAction.Slashing;
    }
}

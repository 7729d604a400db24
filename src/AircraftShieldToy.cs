/*
 * Makes the body's transform the shield animation target, so the whole body scales, resting at its
 * own scale.
 */
using UnityEngine;

public class AircraftShieldToy : AircraftShield
{
    protected AircraftBody body;

    protected override void Awake()
    {
        base.Awake();
        body = GetComponentInParent<AircraftBody>();

        if (body != null)
        {
            deactiveShieldSize = body.transform.localScale;
            shieldAnimationTarget = body?.transform;
        }
    }
}

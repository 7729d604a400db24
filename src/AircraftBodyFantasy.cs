/*
 * Replaces the evasion animation with a scale effect. The body may spawn transport particles under
 * itself, then shrinks to zero, stays hidden through the base invincibility window and grows back
 * to the scale it had before. Awake clears animateEvasion so the Evasion trigger is never set.
 * OnDisable resets the scale, because a stopped coroutine can leave the body shrunk.
 */
using System.Collections;
using UnityEngine;

public class AircraftBodyFantasy : AircraftBody
{
    [SerializeField]
    private GameObject transportParticles;

    protected override void Awake()
    {
        base.Awake();

        animateEvasion = false;
    }

    protected override IEnumerator EvadeInvincibility()
    {
        Vector3 scale = transform.localScale;
        float t = 0;

        if (transportParticles != null)
        {
            Instantiate(transportParticles, transform);
        }

        do
        {
            t += Time.deltaTime;
            // Vector3.Lerp clamps its fraction, so the last frame's overshoot past the animation
            // time still lands exactly on zero.
            transform.localScale = Vector3.Lerp(scale, Vector3.zero, t / GameCore.FantasyEvasionAnimationTime);
            yield return null;
        } while (t < GameCore.FantasyEvasionAnimationTime);

        yield return StartCoroutine(base.EvadeInvincibility());

        t = 0;
        do
        {
            t += Time.deltaTime;
            transform.localScale = Vector3.Lerp(Vector3.zero, scale, t / GameCore.FantasyEvasionAnimationTime);
            yield return null;
        } while (t < GameCore.FantasyEvasionAnimationTime);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        transform.localScale = Vector3.one * (aircraft?.Data?.ScaleMultiplier ?? 1);
    }
}

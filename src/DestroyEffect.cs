/*
 * Removes the Projectile this effect is parented under when its data targets projectiles,
 * detaching itself first so any particles it spawned keep playing. When the particles stop, it
 * disables itself, and BaseEffect.OnDisable destroys the effect's GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.VisualScripting;
using UnityEngine;

public class DestroyEffect : BaseEffect
{
    [HideInInspector] public DestroyEffectData Data;

    private AircraftBody body;
    private Obstacle obstacle;
    private Projectile projectile;
    private void Awake()
    {
        body = GetComponentInParent<AircraftBody>();
        obstacle = GetComponentInParent<Obstacle>();
        projectile = GetComponentInParent<Projectile>();
    }

    protected override IEnumerator ExecuteEffect()
    {
        ParticleSystem particles = null;

        // With no Projectile above it the effect ends at once; disabling it triggers the base
        // OnDisable, which destroys this object.
        if (projectile == null)
        {
            enabled = false;
            yield break;
        }

        //Instantiating Particles (if any)
        if (Data.Particles != null)
            particles = Instantiate(Data.Particles, transform).GetComponent<ParticleSystem>();

        //Destroying Target
        if (Data.TargetType == DestroyEffectData.TargetTypes.Projectile)
        {
            if (projectile != null)
            {
                // The projectile's coroutines and pending Invoke calls are cancelled before it is
                // deactivated.
                projectile.StopAllCoroutines();
                projectile.CancelInvoke();
                // The effect leaves the projectile first, so it and its particles play on.
                transform.SetParent(null, true);
                projectile.gameObject.SetActive(false);
            }
        }

        //Wait until the particles stop
        while (particles != null && particles.isPlaying)
        {
            yield return null;
        }

        //Destroying particles once finished
        enabled = false;
    }

    protected override void RevertEffect()
    {
    }
}

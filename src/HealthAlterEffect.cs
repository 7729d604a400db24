/*
 * Alters the parent Health a level-dependent number of times, waiting Interval seconds before each
 * change and spawning particles for each one. It then waits for the last particles and disables
 * itself so the base class destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.VisualScripting;
using UnityEngine;

public class HealthAlterEffect : BaseEffect
{
    [HideInInspector] public HealthAlterEffectData Data;
    [HideInInspector] public GameCore.Faction Faction;

    private Health health;

    /// <summary>
    /// Each getter falls back to a GameCore minimum when Data is null.
    /// </summary>
    public int Times => Data?.Times(Level) ?? GameCore.MinHealthAlterEffectTimes;
    public float HealthAlteration => Data?.HealthAlteration(Level) ?? GameCore.MinHealthAlterEffectAlteration;
    public float Interval => Data?.Interval(Level) ?? GameCore.MinHealthAlterEffectInterval;

    private int timesLeft = 0;

    private void Awake()
    {
        health = GetComponentInParent<Health>();
    }

    protected override IEnumerator ExecuteEffect()
    {
        ParticleSystem particles = null;

        if (health == null)
        {
            enabled = false;
            yield break;
        }

        timesLeft = Times;

        // With Times 3 and Interval 0.5, the health changes at 0.5, 1.0 and 1.5 seconds after
        // activation.
        while (timesLeft > 0 && isActiveAndEnabled)
        {
            //Waiting the aplication interval
            if (Interval > 0f)
                yield return new WaitForSeconds(Interval);

            //Instantiating Particles (if any)
            particles = null;

            if (Data.Particles != null)
                particles = Instantiate(Data.Particles, transform).GetComponent<ParticleSystem>();

            //Aplying Health Alteration
            health.AlterHealth(HealthAlteration, true, Faction);
            timesLeft--;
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

    /// <summary>
    /// Only resets the count and level; the running loop picks them up, so after two of three ticks
    /// a restart giving Times 4 yields four more.
    /// </summary>
    public void Restart(int level)
    {
        if (effectCoroutine != null)
        {
            Level = level;
            timesLeft = Times;
        }
    }
}

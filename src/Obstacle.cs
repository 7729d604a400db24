/*
 * An obstacle that hurts whatever with Health touches it, using its own current health as the
 * amount. When it dies from health loss, it spawns an optional drop and adds score. Its scale
 * comes from its data before the base spawn animation reads it.
 */
using UnityEngine;

public class Obstacle : TriggerableObject
{
    public ObstacleData Data;

    protected override void Start()
    {
        // Runs before base.Start so the grow-in targets the scaled size; with no Data the scale
        // stays as it is.
        transform.localScale *= Data?.ScaleMultiplier ?? 1;

        base.Start();
    }

    protected override bool CheckValidCollider(Collider other)
    {
        if(!base.CheckValidCollider(other))
        {
            return false;
        }

        if (other.GetComponentInParent<Health>() == null)
        {
            return false;
        }

        return true;
    }

    protected override void ValidCollision(Collider other)
    {
        AircraftShield shield = other.gameObject.GetComponentInParent<AircraftShield>();
        Aircraft aircraft = other.gameObject.GetComponentInParent<Aircraft>();

        Health thisHealth = GetComponent<Health>();
        Health otherHealth = other.GetComponentInParent<Health>();

        // Components are read before the base call, which marks this obstacle dead and starts its
        // despawn.
        base.ValidCollision(other);

        if (aircraft != null)
        {
            if (shield == null)
            {
                // An aircraft without a shield takes reduced damage: health 10 and DamageReduction
                // 0.25 give -7.5. An obstacle without its own Health deals 0.
                otherHealth.AlterHealth(-((thisHealth?.CurrentHealth ?? 0) * (1 - aircraft.DamageReduction)), true, GameCore.Faction.Obstacle);
            }
            else
            {
                // A shielded aircraft takes the full amount on its shield instead of its health.
                shield.DamageShield(thisHealth?.CurrentHealth ?? 0);
            }
        }
        else
        {
            otherHealth.AlterHealth(-thisHealth?.CurrentHealth ?? 0, true, GameCore.Faction.Obstacle);
        }
    }

    protected override void Die(DeathCauses deathCause)
    {
        base.Die(deathCause);

        // Only a ZeroHealth death pays out; leaving the screen or a collision gives no drop or
        // score.
        if (Data != null && deathCause == DeathCauses.ZeroHealth)
        {
            PickUpData drop = Data?.GetDrop();

            // The drop keeps only the obstacle's y rotation, with pitch and roll set to zero.
            drop?.Instantiate(transform.position, Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0));

            GameCore.CurrentRunData.AlterScore(Data.ScoreOnDeath, RunData.AlterationCause.Death);
        }
    }
}

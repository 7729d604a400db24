/*
 * A pickup that reacts only to colliders under an AircraftBody. On contact it despawns through the
 * base class, plays its hit particles and applies its effect to that body at the configured level.
 */
using UnityEngine;

public class PickUp : TriggerableObject
{
    public PickUpData Data { get; set; }

    protected override bool CheckValidCollider(Collider other)
    {
        if (!base.CheckValidCollider(other))
        {
            return false;
        }

        if (other.GetComponentInParent<AircraftBody>() == null)
        {
            return false;
        }

        return true;
    }

    protected override void ValidCollision(Collider other)
    {
        AircraftBody body = other.GetComponentInParent<AircraftBody>();

        base.ValidCollision(other);

        // Data must be assigned before any contact; its particles and effect are each optional.
        if (Data.HitParticles != null)
        {
            Instantiate(Data.HitParticles, transform.position, Quaternion.identity);
        }

        if (Data.Effect != null)
        {
            Data.Effect.Instantiate(body.gameObject, Data.EffectLevel, GameCore.Faction.Obstacle);
        }
    }
}

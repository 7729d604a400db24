/*
 * Turns trigger contacts between aircraft into damage. A valid contact records the other
 * aircraft's current health as pending damage, and the next physics step subtracts it from this
 * aircraft's own Health and clears it. Initialize caches this aircraft's faction and should run
 * before contacts are judged, since the faction check reads it.
 */
using UnityEngine;

public class AircraftCollider : MonoBehaviour
{
    private GameCore.Faction faction;
    private float damageToTake;

    public void Initialize()
    {
        FactionSelector selector = gameObject.GetComponentInParent<FactionSelector>();
        faction = selector != null ? selector.Faction : GameCore.Faction.None;
        // A kinematic Rigidbody lets Unity raise trigger callbacks for these colliders without
        // physics moving the object.
        gameObject.AddComponent<Rigidbody>().isKinematic = true;
    }

    protected void FixedUpdate()
    {
        if(damageToTake <= 0)
        {
            return;
        }

        PlayerInputHandler inputHandler = gameObject.GetComponentInParent<PlayerInputHandler>();
        Health health = gameObject.GetComponentInParent<Health>();
        // The third argument is Player when a PlayerInputHandler sits above this aircraft and
        // Enemy otherwise. Each valid contact overwrites damageToTake, so only the last one
        // recorded before this step is applied.
        health.AlterHealth(-damageToTake, true, inputHandler != null ? GameCore.Faction.Player : GameCore.Faction.Enemy);

        damageToTake = 0;
    }

    protected void OnTriggerEnter(Collider other)
    {
        if(IsValidCollider(other))
        {
            ValidColliderEnter(other);
        }
    }

    protected bool IsValidCollider(Collider other)
    {
        FactionSelector otherSelector = other.gameObject.GetComponentInParent<FactionSelector>();
        GameCore.Faction otherFaction = otherSelector != null ? otherSelector.Faction : GameCore.Faction.None;
        // Only enabled, active aircraft colliders with Health and no AircraftShield above them
        // count; the last clause rejects a contact only when both sides are Player faction.
        return other.enabled && other.gameObject.activeInHierarchy
            && other.GetComponentInParent<Health>() != null
            && other.GetComponentInParent<AircraftShield>() == null
            && other.GetComponentInParent<AircraftCollider>() != null
            && (otherFaction != GameCore.Faction.Player || faction != GameCore.Faction.Player);
    }

    protected void ValidColliderEnter(Collider other)
    {
        Health otherHealth = other.gameObject.GetComponentInParent<Health>();
        damageToTake = otherHealth.CurrentHealth;
    }
}

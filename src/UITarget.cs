using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Active target UI lock
public class UITarget : MonoBehaviour
{
    [SerializeField]
    private Color baseColor; //Color that is by default

    [SerializeField]
    private Color targetingColor; //Color when the player has an enemy locked

    // Collisions with this target
    private List<ActiveCollision> collisions = new List<ActiveCollision>();

    private void Start()
    {
    }

    private void Update()
    {
        // Delete colliders that no longer exist
        for (int i = collisions.Count - 1; i >= 0; i--)
        {
            ActiveCollision collision = collisions[i];

            // Enemies that were destroyed or disabled never raise a trigger exit, so they are
            // cleaned up here.
            if (collision.Target == null || !collision.Target.activeInHierarchy)
            {
                collisions.Remove(collision);
            }
        }
        // Reset color if no collisions
        if (collisions.Count == 0)
        {
            // Fetched every frame while nothing is locked.
            GetComponent<Image>().color = baseColor;
        }
    }


    // Collision enter event
    private void OnTriggerEnter(Collider other)
    {
        // Any collider under an enemy counts, so one enemy can enter through several colliders;
        // they are grouped by the enemy object.
        var target = other.GetComponentInParent<EnemyInputHandler>()?.gameObject;

        if (target == null || !target.activeInHierarchy)
        {
            return;
        }

        // Check in ActiveExists
        ActiveCollision activeCollisionExists = null;
        foreach (ActiveCollision collision in collisions)
        {
            if (collision.Target == target)
            {
                activeCollisionExists = collision;
                break;
            }
        }
        if (activeCollisionExists != null)
        {
            // Add new collider to collisions
            activeCollisionExists.Colliders.Add(other);
        }
        else
        {
            // Create new active active collision with target
            collisions.Add(new ActiveCollision(target, other, Time.time));
            // The lock colour is set only when a new enemy is first added, not for extra colliders
            // of the same one.
            GetComponent<Image>().color = targetingColor;
        }
    }

    // Collision exit event
    private void OnTriggerExit(Collider other)
    {
        var target = other.GetComponentInParent<EnemyInputHandler>()?.gameObject;

        // Exits from enemies already disabled are ignored here and left for Update to remove.
        if (target == null || !target.activeInHierarchy)
        {
            return;
        }

        // Delete collider from collection
        for (int i = collisions.Count - 1; i >= 0; i--)
        {
            ActiveCollision collision = collisions[i];

            if (collision.Target == target && collision.Colliders.Contains(other))
            {
                collision.Colliders.Remove(other);
                if (collision.Count <= 0)
                {
                    collisions.Remove(collision);
                }
            }
        }
    }
}

/*
 * Destroys enemies that touch this trigger, but only when the collider belongs under an
 * EnemyInputHandler and carries an AircraftBody itself or on its direct parent.
 */
using UnityEngine;

public class EnemyArea : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        EnemyInputHandler otherHandler = other.GetComponentInParent<EnemyInputHandler>();
        AircraftBody otherAircraftBody = other.GetComponent<AircraftBody>();

        if (otherAircraftBody == null)
            otherAircraftBody = other.transform.parent?.GetComponent<AircraftBody>();

        if (otherHandler != null && otherAircraftBody != null)
        {
            Destroy(otherHandler.gameObject);
        }
    }
}

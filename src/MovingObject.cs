/*
 * Moves the object along its local forward axis each frame at the level base speed times
 * speedMultiplier.
 */
using UnityEngine;

public class MovingObject : MonoBehaviour
{
    [SerializeField] protected float speedMultiplier = 1;

    protected virtual void Update()
    {
        Move();
    }

    protected virtual void Move()
    {
        transform.Translate(Vector3.forward * GameCore.LevelBaseSpeed * speedMultiplier * Time.deltaTime);
    }
}

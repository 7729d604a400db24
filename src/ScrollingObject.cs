using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves an object until it hits a certain point and then moves it to back again.
/// Used on the background and on gameobjects that spawn randomly.
/// </summary>
public class ScrollingObject : MovingObject
{
    public event Action PositionReset;

    // DATA MEMBERS ------------------------------------------------------------

    [SerializeField] float triggerZ;
    [SerializeField] float resetZ;

    Vector3 resetPosition;
    float resetDistance;

    // CONSTRUCTORS ------------------------------------------------------------

    protected virtual void Awake()
    {
        // x and y are captured at Awake, and the reset only moves the object along z.
        resetPosition = new Vector3(transform.position.x, transform.position.y, resetZ);
        // The object jumps back by the gap between the two planes. With triggerZ -50 and resetZ
        // 150 it moves back 200 units along world z.
        resetDistance = System.Math.Abs(triggerZ - resetZ);
    }

    // OPERATIONS --------------------------------------------------------------

    protected override void Move()
    {
        base.Move();

        if (transform.position.z < triggerZ)
        {
            // Moved back along world z, the axis the trigger plane is checked on.
            transform.position += new Vector3(0, 0, resetDistance);
            StartCoroutine(Spawn());
            PositionReset?.Invoke();
        }
    }

    protected virtual IEnumerator Spawn()
    {
        float time = 0;
        Vector3 targetSize = transform.localScale;

        // Grows from zero over 0.2 s. If a reset comes during a grow-in, the partial scale becomes
        // the new target.
        transform.localScale = Vector3.zero;

        while (time < 0.2f)
        {
            time += Time.deltaTime;
            transform.localScale = Vector3.Lerp(Vector3.zero, targetSize, time / 0.2f);
            yield return null;
        }
    }
}

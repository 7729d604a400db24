/*
 * Randomizes rotation and scale within inspector ranges, once on Awake when enabled and again each
 * time a parent ScrollingObject raises PositionReset, so a repositioned object gets a new look.
 * Rotation is set as an absolute world rotation. A scale draw is used only when it is positive, so
 * a non-positive result leaves the old value.
 */
using UnityEngine;

/// <summary>
/// Changes the rotation and serves as a marker which randomizes the
/// scale of the attached gameobject.
/// </summary>
public class RandomizedAspect : MonoBehaviour
{
    // DATA MEMBERS ------------------------------------------------------------

    [SerializeField] private bool randomRotation;
    /// <summary>
    /// Euler angle bounds in degrees for each axis; float Random.Range includes both ends.
    /// </summary>
    [SerializeField] private float randomRotationMinX;
    [SerializeField] private float randomRotationMinY;
    [SerializeField] private float randomRotationMinZ;
    [SerializeField] private float randomRotationMaxX;
    [SerializeField] private float randomRotationMaxY;
    [SerializeField] private float randomRotationMaxZ;
    [SerializeField] private bool randomScale;
    /// <summary>
    /// When set, only scaleMin.x and scaleMax.x are used, and all three axes get the same value.
    /// </summary>
    [SerializeField] private bool preserveAspect;
    [SerializeField] private bool randomizeOnAwake;
    [SerializeField] private Vector3 scaleMin;
    [SerializeField] private Vector3 scaleMax;

    // CONSTRUCTORS ------------------------------------------------------------

    private void Awake() 
    {
        // Searched from this object upward, so this component can sit on a child of the scrolling
        // object.
        ScrollingObject scrollingObject = GetComponentInParent<ScrollingObject>();

        if (scrollingObject != null) 
        { 
            scrollingObject.PositionReset += Randomize;  
        }

        if (randomizeOnAwake) 
        {
            Randomize();
        }
    }

    // OPERATIONS --------------------------------------------------------------

    /// <summary>
    /// Changes the rotation and serves as a marker which randomizes the scale 
    /// of the attached gameobject using the data members' ranges as spawn 
    /// limits.
    /// </summary>
    public void Randomize() 
    {
        if (randomRotation == true) 
        {
            float RandomRotX = Random.Range(randomRotationMinX, randomRotationMaxX);
            float RandomRotY = Random.Range(randomRotationMinY, randomRotationMaxY);
            float RandomRotZ = Random.Range(randomRotationMinZ, randomRotationMaxZ);

            // Assigns world rotation, replacing the earlier rotation rather than adding to it.
            transform.rotation = Quaternion.Euler(RandomRotX, RandomRotY, RandomRotZ);
        }

        if (randomScale == true) 
        {
            if (preserveAspect == true) 
            {
                float RandomScale = Random.Range(scaleMin.x, scaleMax.x);

                // A draw of 0 or less leaves the whole scale unchanged; a range of -1 to 2 skips
                // about a third of the time.
                if (RandomScale > 0) 
                {
                    transform.localScale = new Vector3(RandomScale, RandomScale, RandomScale);
                }
            }
            else 
            {
                float RandomScaleX = Random.Range(scaleMin.x, scaleMax.x);
                float RandomScaleY = Random.Range(scaleMin.y, scaleMax.y);
                float RandomScaleZ = Random.Range(scaleMin.z, scaleMax.z);

                // Per axis, a non-positive draw keeps that axis's current scale: draws (2, -0.5,
                // 1) on scale (1, 1, 1) give (2, 1, 1).
                transform.localScale = new Vector3(RandomScaleX > 0 ? RandomScaleX : transform.localScale.x, 
                                                    RandomScaleY > 0 ? RandomScaleY : transform.localScale.y, 
                                                    RandomScaleZ > 0 ? RandomScaleZ : transform.localScale.z);
            }
        }
    }
}

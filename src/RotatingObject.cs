using UnityEngine;

/// <summary>
/// Rotates the attached gameobject. Also provides options on whether the rotation should be random or not.
/// </summary>
public class RotatingObject : MonoBehaviour
{
    // DATA MEMBERS ------------------------------------------------------------

    [SerializeField] bool randomStartingRotation;
    [SerializeField] Vector3 randomStart;
    [SerializeField] bool randomRotationSpeed;
    [SerializeField] Vector3 rotationSpeed;
    [SerializeField] Vector3 rotationSpeedMax;

    Vector3 actualRotationSpeed;

    // CONSTRUCTORS ------------------------------------------------------------

    private void Start()
    {
        // The axes are normalized, so a mask such as (1,1,0) weights each axis by about 0.707 and
        // not 1.
        randomStart = randomStart.normalized;

        if(randomStartingRotation == true)
        {
            // An axis with a zero mask gets no random turn.
            transform.Rotate(Random.Range(0f, 359f) * randomStart.x, 
                             Random.Range(0f, 359f) * randomStart.y, 
                             Random.Range(0f, 359f) * randomStart.z);
        }

        if (randomRotationSpeed == true)
        {
            // Random speeds are degrees per second, between -359 and 359 on each axis.
            actualRotationSpeed = new Vector3(Random.Range(-359f, 359f),
                                              Random.Range(-359f, 359f),
                                              Random.Range(-359f, 359f));
        }
        else
        { 
            actualRotationSpeed = rotationSpeed; 
        }
    }

    /// <summary>
    /// Sets a random rotation speed based in a max and a min.
    /// </summary>
    public void SetRandomRotationSpeed(float min, float max)
    {
        // Sets the speed right away; if this is called before Start, Start replaces it with the
        // default random range.
        randomRotationSpeed = true;

        actualRotationSpeed = new Vector3(Random.Range(min, max),
                                          Random.Range(min, max),
                                          Random.Range(min, max));
    }

    private void Update()
    {
        transform.Rotate(actualRotationSpeed * Time.deltaTime);
    }
}

using UnityEngine;

/// <summary>
/// Has only empty Start and Update methods, so it does nothing at runtime.
/// </summary>
public class ShipWingsList : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

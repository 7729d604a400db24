using UnityEngine;

/// <summary>
/// Empty component with no behaviour yet; it only marks an object as holding a weapon list.
/// </summary>
public class WeaponList : MonoBehaviour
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

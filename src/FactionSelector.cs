using UnityEngine;

/// <summary>
/// Tags an object with its side; Health reads it to decide scoring.
/// </summary>
public class FactionSelector : MonoBehaviour
{
    public GameCore.Faction Faction;

    // Start is called before the first frame update
    void Start()
    {
        
    }
}

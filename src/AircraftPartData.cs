using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UIElements;
using Sirenix.OdinInspector;
using System;
using UnityEngine.Localization;

/// <summary>
/// Base for equippable part assets; each subclass decides which prefabs it will accept through
/// SetGameObject.
/// </summary>
public abstract class AircraftPartData : ScriptableObject
{
    [SerializeField, HideInInspector]
    protected string id;
    [SerializeField]
    protected ShipFamily family;
    [SerializeField]
    protected LocalizedString name;
    [SerializeField]
    protected Sprite previewImage;
    [SerializeField, HideInInspector]
    protected GameObject gameObject; // Prefab for the component that will be instantiated
    /// <summary>
    /// Implementations accept null and refuse any prefab without the expected component, keeping
    /// the previous value.
    /// </summary>
    protected abstract void SetGameObject(GameObject newGameObject);

    public string ID { get { return id;  } }
    public ShipFamily Family { get { return family; } }
    public LocalizedString Name { get { return name; } }
    public Sprite PreviewImage { get { return previewImage; } }
    public GameObject GameObject
    {
        get { return gameObject; }
        set { SetGameObject(value); }
    }

    // Generate a new GUID for this part
    public void GenerateID()
    {
        // A fresh GUID on each call, so calling it again on an existing part breaks saves and
        // inventory items that store the old ID.
        id = Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Compares against this part's own family, so AllowFamilyMix on the part's family lets it take
    /// children of any family.
    /// </summary>
    protected bool IsFamilyCompatible(ShipFamily family)
    {
        // The weapon is compatible if it has the same family, or if the aircraft allows family mixing
        return (Family.AllowFamilyMix || (family == Family));
    }
}

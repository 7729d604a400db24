using static GameCore;
using UnityEngine;

/// <summary>
/// Asset holding a pickup's prefab, hit particles and the effect it applies; the prefab and
/// particles are set through validating setters.
/// </summary>
[CreateAssetMenu(menuName = "ScriptableObjects/PickUpData")]
public class PickUpData : EntityData
{
    #region Serialized Fields

    [SerializeField, HideInInspector]
    protected GameObject gameObject;
    [SerializeField, HideInInspector]
    protected GameObject hitParticles;

    [SerializeField]
    private BaseEffectData effect;
    [SerializeField, Range(0, 10)]
    private int effectLevel;

    #endregion

    #region Properties

    /// <summary>
    /// The PickUp script which handles this pickup's logic at runtime.
    /// </summary>
    public GameObject GameObject { get { return gameObject; } set { SetGameObject(value); } }
    public GameObject HitParticles { get { return hitParticles; } set { SetParticles(value); } }
    /// <summary>
    /// The effect which this pickup will have on the player.
    /// </summary>
    public BaseEffectData Effect { get { return effect; } private set { effect = value; } }
    /// <summary>
    /// The level that the effect will be applied at.
    /// </summary>
    public int EffectLevel { get { return effectLevel; } private set { effectLevel = value; } }

    #endregion

    #region Methods

    /// <summary>
    /// Only accepts null or an object carrying a PickUp component; anything else is ignored and the
    /// old value kept.
    /// </summary>
    protected virtual void SetGameObject(GameObject newGameObject)
    {
        if (newGameObject == gameObject)
            return;

        if (newGameObject == null || newGameObject.GetComponent<PickUp>())
            gameObject = newGameObject;
    }
    /// <summary>
    /// Accepts null or an object with a ParticleSystem on itself or a child; other objects are
    /// silently rejected.
    /// </summary>
    protected void SetParticles(GameObject newGameObject)
    {
        if (newGameObject == hitParticles)
            return;

        if (newGameObject == null || newGameObject.GetComponentInChildren<ParticleSystem>())
            hitParticles = newGameObject;
    }
    /// <summary>
    /// Assumes GameObject is set and has a PickUp component, which SetGameObject ensures for values
    /// assigned through the property.
    /// </summary>
    public GameObject Instantiate(Vector3 position, Quaternion rotation)
    {
        var go = Instantiate(GameObject, position, rotation);

        // Give the newly instantiated game object a reference to this data
        go.GetComponent<PickUp>().Data = this;

        return go;
    }

    #endregion
}

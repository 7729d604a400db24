/*
 * Special action asset naming a support aircraft, a spawn effect object, a spawn distance and a
 * scale. It also supplies a per-level duration and support level clamped to GameCore bounds. Its
 * game object must carry a SpecialSummon component.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/Aircrafts/SpecialSummonData")]
public class SpecialSummonData : SpecialActionData
{
    [SerializeField]
    private AircraftData supportAircraft;
    [SerializeField]
    private GameObject spawnEffect;
    /// <summary>
    /// Spawn distance and scale multiplier are fixed per asset and not clamped, so editor values
    /// pass through unchanged.
    /// </summary>
    [SerializeField]
    private float spawnDistance;
    [SerializeField]
    private float scaleMultiplier;
    [SerializeField]
    private FloatParameter duration;

    [SerializeField]
    private IntParameter supportLevel;

    public AircraftData SupportAircraft
    {
        get => supportAircraft;
        private set => supportAircraft = value;
    }

    public GameObject SpawnEffect
    {
        get => spawnEffect;
        private set => spawnEffect = value;
    }

    public float SpawnDistance
    {
        get => spawnDistance;
        private set => spawnDistance = value;
    }
    public float ScaleMultiplier
    {
        get => scaleMultiplier;
        private set => scaleMultiplier = value;
    }
    protected override void SetGameObject(GameObject newGameObject)
    {
        if (gameObject == newGameObject)
            return;

        if (newGameObject == null || newGameObject.GetComponent<SpecialSummon>())
            gameObject = newGameObject;
    }

    public float Duration(int level) => Mathf.Clamp(duration.ValueAtLevel(level), GameCore.MinSpecialSummonDuration, GameCore.MaxSpecialSummonDuration);
    /// <summary>
    /// Returns the integer read from supportLevel at the given level, kept within
    /// MinSpecialSummonLevel and MaxSpecialSummonLevel.
    /// </summary>
    public int SupportLevel(int level) => Mathf.Clamp(supportLevel.ValueAtLevel(level), GameCore.MinSpecialSummonLevel, GameCore.MaxSpecialSummonLevel);
}

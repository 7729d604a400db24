/*
 * A ScriptableObject asset describing one camera setup and the play space around it. It holds the
 * flight mode, camera placement, field of view and depth-of-field settings, ground and sky
 * heights, play-area bounds on three axes, enemy spawn and limit depths, an approach speed
 * multiplier and two flags. Values come from the inspector. Every object referencing the same
 * asset reads the same instance.
 */
using UnityEngine;
using static GameCore;

/*
 * Stores relevant camera info that control the 
 * camera view during chase sequence.
 */
[CreateAssetMenu(menuName = "ScriptableObjects/Game/ViewData")]
public class ViewData : ScriptableObject
{
    [SerializeField]
    protected View flightMode;
    [SerializeField]
    protected Vector3 cameraPosition;
    [SerializeField]
    protected Vector3 cameraRotation;
    [SerializeField]
    protected float fieldOfView;
    [SerializeField]
    protected float dofFocusDistance;
    [SerializeField]
    protected float dofFocalLength;
    [SerializeField]
    protected float dofAperture;
    [SerializeField]
    protected float groundHeight;
    [SerializeField]
    protected float skyHeight;
    /// <summary>
    /// Each min and max is a separate serialized value, and nothing in this class requires the min
    /// to be below the max.
    /// </summary>
    [SerializeField]
    protected float playAreaXMin;
    [SerializeField]
    protected float playAreaXMax;
    [SerializeField]
    protected float playAreaYMin;
    [SerializeField]
    protected float playAreaYMax;
    [SerializeField]
    protected float playAreaZMin;
    [SerializeField]
    protected float playAreaZMax;
    [SerializeField]
    protected float playAreaEnemyZSpawn;
    [SerializeField]
    protected float playAreaEnemyZLimit;
    [SerializeField]
    protected float approachSpeedMultiplier;
    [SerializeField]
    protected bool lockCamera;
    [SerializeField]
    protected bool displayTarget;

    /// <summary>
    /// Getters are public and setters private, so other classes can only read these values. The
    /// serialized fields above are what the inspector edits.
    /// </summary>
    public View FlightMode { get => flightMode; private set => flightMode = value; }
    public Vector3 CameraPosition { get => cameraPosition; private set => cameraPosition = value; }
    public Vector3 CameraRotation { get => cameraRotation; private set => cameraRotation = value; }
    public float FieldOfView { get => fieldOfView; private set => fieldOfView = value; }
    public float DOFFocusDistance { get => dofFocusDistance; private set => dofFocusDistance = value; }
    public float DOFFocalLength { get => dofFocalLength; private set => dofFocalLength = value; }
    public float DOFAperture { get => dofAperture; private set => dofAperture = value; }
    public float GroundHeight { get => groundHeight; private set => groundHeight = value; }
    public float SkyHeight { get => skyHeight; private set => skyHeight = value; }
    public float PlayAreaXMin { get => playAreaXMin; private set => playAreaXMin = value; }
    public float PlayAreaXMax { get => playAreaXMax; private set => playAreaXMax = value; }
    public float PlayAreaYMin { get => playAreaYMin; private set => playAreaYMin = value; }
    public float PlayAreaYMax { get => playAreaYMax; private set => playAreaYMax = value; }
    public float PlayAreaZMin { get => playAreaZMin; private set => playAreaZMin = value; }
    public float PlayAreaZMax { get => playAreaZMax; private set => playAreaZMax = value; }
    public float PlayAreaEnemyZSpawn { get => playAreaEnemyZSpawn; private set => playAreaEnemyZSpawn = value; }
    public float PlayAreaEnemyZLimit { get => playAreaEnemyZLimit; private set => playAreaEnemyZLimit = value; }
    public float ApproachSpeedMultiplier { get => approachSpeedMultiplier; private set => approachSpeedMultiplier = value; }
    public bool LockCamera { get => lockCamera; private set => lockCamera = value; }
    public bool DisplayTarget { get => displayTarget; private set => displayTarget = value; }
}

/*
 * Moves the attached camera between view presets and, when a view asks for it, keeps the camera at
 * a fixed offset from the player body. AlterView starts a coroutine that first waits for any
 * running transition. It then interpolates position, rotation, field of view, the volume's
 * depth-of-field settings and the GameCore play-area and enemy settings from their current values
 * to the ViewData targets. GameCore's flight mode reads Transitioning while the mode changes and
 * becomes the target mode at the end. LateUpdate applies the stored offset only after a locking
 * transition has finished.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

[RequireComponent(typeof(Camera))]
public class CameraControl : MonoBehaviour
{
    Transform playerBodyTransform;
    public Transform PlayerBodyTransform { get {
            return this.playerBodyTransform;
        } set {
            this.playerBodyTransform = value;
            // In back view the camera's current world position is stored as the lock offset, which
            // LateUpdate then adds to the new body's position.
            if (GameCore.CurrentFlightMode == GameCore.View.BackView)
            {
                lockedCameraPosition = transform.position;
            }
        } }

    Camera cam;
    DepthOfField dof;

    private void Awake()
    {
        // The first Volume found in the scene supplies the DepthOfField override, and
        // CameraAnimation reads and writes it, so the profile is expected to contain one.
        var volume = FindObjectOfType<UnityEngine.Rendering.Volume>();
        this.cam = this.GetComponent<Camera>();
        volume.profile.TryGet(out dof);
    }

    /// <summary>
    /// isTransitioning makes overlapping AlterView calls run one after another, and isLocked turns
    /// on the follow behaviour in LateUpdate.
    /// </summary>
    bool isTransitioning = false;
    bool isLocked = false;
    Vector3 lockedCameraPosition;

    void LateUpdate()
    {
        // LateUpdate runs after the frame's Update calls, so the camera follows the position the
        // body has reached in this frame.
        if (isLocked && this.PlayerBodyTransform != null)
        {
            this.transform.position = this.PlayerBodyTransform.position + lockedCameraPosition;
        }
    }

    public void AlterView(ViewData data, float transitionTime)
    {
        StartCoroutine(CameraAnimation(data, transitionTime));
    }

    System.Collections.IEnumerator CameraAnimation(ViewData data, float transitionTime)
    {
        // A second AlterView waits here until the running transition clears the flag.
        while (isTransitioning)
        {
            yield return null;
        }

        isTransitioning = true;

        GameCore.NextFlightMode = data.FlightMode;
        if (GameCore.CurrentFlightMode != GameCore.NextFlightMode)
        {
            GameCore.CurrentFlightMode = GameCore.View.Transitioning;
        }

        // Start values are captured once, so every frame interpolates from the same origin instead
        // of building on the last frame's result.
        var startPosition = transform.position;
        var startLockPosition = lockedCameraPosition;
        var startRotation = transform.rotation;
        var fieldOfView = this.cam.fieldOfView;
        var focusDistance = dof.focusDistance.value;
        var focalLength = dof.focalLength.value;
        var aperture = dof.aperture.value;
        var playAreaXMin = GameCore.PlayAreaXMin;
        var playAreaXMax = GameCore.PlayAreaXMax;
        var playAreaYMin = GameCore.PlayAreaYMin;
        var playAreaYMax = GameCore.PlayAreaYMax;
        var playAreaZMin = GameCore.PlayAreaZMin;
        var playAreaZMax = GameCore.PlayAreaZMax;
        var playAreaZLimit = GameCore.PlayAreaEnemyZLimit;
        var playAreaZSpawn = GameCore.PlayAreaEnemyZSpawn;
        var approachSpeedMultiplier = GameCore.EnemyApproachSpeedMultiplier;
        var t = 0f;

        // Unlocking happens before the loop so that LateUpdate stops overriding the position the
        // animation is moving.
        if (!data.LockCamera)
        {
            this.isLocked = false;
        }

        // The do-while runs at least one frame, and Mathf, Vector3 and Quaternion Lerp clamp the
        // fraction to 1, so a final frame past the end lands on the target. For example, with
        // transitionTime 0.1 and 0.016 s frames, the last step has t 0.112 and a fraction of 1.12,
        // which is used as 1. A transitionTime of zero gives an infinite fraction, which is also
        // clamped to 1.
        do
        {
            t += Time.deltaTime;

            if (data.LockCamera && this.PlayerBodyTransform != null)
            {
                // While locking, the offset itself is interpolated, and the position aims at the
                // body's current position plus that offset, so the camera keeps up with a moving
                // body during the transition.
                this.lockedCameraPosition = Vector3.Lerp(startLockPosition, data.CameraPosition, t / transitionTime);
                this.transform.position = Vector3.Lerp(
                    startPosition,
                    this.PlayerBodyTransform.position + this.lockedCameraPosition,
                    t / transitionTime);
            }
            else
            {
                this.transform.position = Vector3.Lerp(startPosition, data.CameraPosition, t / transitionTime);
            }
            this.transform.rotation = Quaternion.Lerp(startRotation, Quaternion.Euler(data.CameraRotation), t / transitionTime);
            this.cam.fieldOfView = Mathf.Lerp(fieldOfView, data.FieldOfView, t / transitionTime);
            dof.focusDistance.Interp(focusDistance, data.DOFFocusDistance, t / transitionTime);
            dof.focalLength.Interp(focalLength, data.DOFFocalLength, t / transitionTime);
            dof.aperture.Interp(aperture, data.DOFAperture, t / transitionTime);
            GameCore.PlayAreaXMin = Mathf.Lerp(playAreaXMin, data.PlayAreaXMin, t / transitionTime);
            GameCore.PlayAreaXMax = Mathf.Lerp(playAreaXMax, data.PlayAreaXMax, t / transitionTime);
            GameCore.PlayAreaYMin = Mathf.Lerp(playAreaYMin, data.PlayAreaYMin, t / transitionTime);
            GameCore.PlayAreaYMax = Mathf.Lerp(playAreaYMax, data.PlayAreaYMax, t / transitionTime);
            GameCore.PlayAreaZMin = Mathf.Lerp(playAreaZMin, data.PlayAreaZMin, t / transitionTime);
            GameCore.PlayAreaZMax = Mathf.Lerp(playAreaZMax, data.PlayAreaZMax, t / transitionTime);
            GameCore.PlayAreaEnemyZLimit = Mathf.Lerp(playAreaZLimit, data.PlayAreaEnemyZLimit, t / transitionTime);
            GameCore.PlayAreaEnemyZSpawn = Mathf.Lerp(playAreaZSpawn, data.PlayAreaEnemyZSpawn, t / transitionTime);
            GameCore.EnemyApproachSpeedMultiplier = Mathf.Lerp(approachSpeedMultiplier, data.ApproachSpeedMultiplier, t / transitionTime);
            yield return null;
        } while (t <= transitionTime);

        // Locking only after the loop keeps LateUpdate from fighting the interpolation.
        if (data.LockCamera)
        {
            this.isLocked = true;
        }

        GameCore.CurrentFlightMode = data.FlightMode;
        // NextFlightMode is reset to Transitioning once the target mode has become current.
        GameCore.NextFlightMode = GameCore.View.Transitioning;
        isTransitioning = false;
    }
}

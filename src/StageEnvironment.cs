using System.Collections;
using UnityEngine;

/// <summary>
/// StageEnvironment class to change the environment on level start
/// </summary>
public class StageEnvironment : MonoBehaviour
{
    [SerializeField] private GameObject sky;
    [SerializeField] private GameObject ground;
    [SerializeField] private float lightIntensity;

    private void Start()
    {
        // The ambient intensity is set once at start and is not changed by TransformStage.
        RenderSettings.ambientIntensity = lightIntensity;
    }

    /// <summary>
    /// Launching coresponting animation for changing the background
    /// </summary>
    /// <param name="skyHeight">Sky height</param>
    /// <param name="groundHeight">Ground height</param>
    /// <param name="transformationTime">Animation transition time</param>
    public void TransformStage(float skyHeight, float groundHeight, float transformationTime)
    {
        if (sky != null && ground != null)
        {
            // Calls that overlap are not stopped, so two animations would write the same positions
            // and the last one wins each frame.
            StartCoroutine(StageAnimation(skyHeight, groundHeight, transformationTime));
        }
    }

    /// <summary>
    /// Animating change
    /// </summary>
    private IEnumerator StageAnimation(float skyHeight, float groundHeight, float transformationTime)
    {
        // Heights are read when the animation starts, so a new call glides from the current
        // position and does not jump.
        float skyStartHeight = sky.transform.position.y;
        float groundStartHeight = ground.transform.position.y;

        float t = 0;
        while (t < transformationTime)
        {
            t += Time.deltaTime;

            // Only y changes; x and z are read every frame so other movers can still change them.
            sky.transform.position = new Vector3(sky.transform.position.x, Mathf.Lerp(skyStartHeight, skyHeight, t / transformationTime), sky.transform.position.z);
            // Lerp clamps at the end, so both objects land exactly on their target heights.
            ground.transform.position = new Vector3(ground.transform.position.x, Mathf.Lerp(groundStartHeight, groundHeight, t / transformationTime), ground.transform.position.z);

            yield return null;
        }
    }
}

using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Loads a scene by build index (the GameCore.Scenes order) behind a fade on unscaled time. Kept
/// across scene loads as PersistentSingleton says.
/// </summary>
public class TransitionManager : MonoBehaviour
{
    /// <summary>
    /// Full-screen image faded in before the load and out after it. Without one the scene loads at
    /// once.
    /// </summary>
    [SerializeField] private Image fadeImage;

    /// <summary>
    /// Length of each half of the fade, in seconds.
    /// </summary>
    [SerializeField, Range(0, 2)] private float fadeTime = 0.3f;

    private bool transitioning;

    public static TransitionManager Instance { get; private set; }

    private void Awake()
    {
        if (!PersistentSingleton.Keep(this, Instance)) return;

        Instance = this;
        SetAlpha(0);
    }

    /// <summary>
    /// A request made while a transition is under way is ignored.
    /// </summary>
    public void SetNewScene(int buildIndex)
    {
        if (transitioning)
        {
            return;
        }

        StartCoroutine(Transition(buildIndex));
    }

    private IEnumerator Transition(int buildIndex)
    {
        transitioning = true;
        yield return StartCoroutine(Fade(0, 1));

        SceneManager.LoadScene(buildIndex);
        // The load completes at the end of the frame.
        yield return null;

        yield return StartCoroutine(Fade(1, 0));
        transitioning = false;
    }

    private IEnumerator Fade(float from, float to)
    {
        if (fadeImage == null)
        {
            yield break;
        }

        float time = 0;
        SetAlpha(from);
        while (time < fadeTime)
        {
            yield return null;
            time += Time.unscaledDeltaTime;
            SetAlpha(Mathf.Lerp(from, to, time / fadeTime));
        }

        SetAlpha(to);
    }

    private void SetAlpha(float alpha)
    {
        if (fadeImage == null)
        {
            return;
        }

        Color color = fadeImage.color;
        color.a = alpha;
        fadeImage.color = color;
        // The image is off while clear, so it never covers the screen view or the pointer.
        fadeImage.enabled = alpha > 0;
    }
}

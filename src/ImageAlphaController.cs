/*
 * Fades the alpha of this object's Image, or also of every child Image when controlChildren is
 * set, toward a target over a given number of unscaled seconds. Fade stops any fade in progress,
 * so the newest call wins and starts from the current alphas.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageAlphaController : MonoBehaviour
{
    [SerializeField]
    private bool controlChildren;

    protected Image[] images;

    private void Awake() {
        if (controlChildren)
            images = GetComponentsInChildren<Image>();
        else
            images = GetComponents<Image>();
    }

    public void Fade(float targetValue, float fadeTime) {
        StopAllCoroutines();
        StartCoroutine(AnimateFade(targetValue, fadeTime));
    }

    private IEnumerator AnimateFade(float targetValue, float fadeTime) {
        float maxWaitTime = 1f;
        float t = 0f;

        // Sometimes these coroutines are called before Awake() is finished; this prevents object reference errors
        while (images == null || images.Length == 0) {
            // If no images turn up within about one second of unscaled time, the fade ends without
            // changing anything.
            if (t >= maxWaitTime) {
                yield break;
            }
            yield return null; t += Time.unscaledDeltaTime;
        }

        float[] startAlpha = new float[images.Length];
        // t is reset so the time spent waiting does not shorten the fade.
        t = 0f;
        for (int i = 0; i < images.Length; i++) {
            startAlpha[i] = images[i].color.a;
        }

        // The loop runs one step past fadeTime, and Lerp clamps the ratio to 1, so every image
        // ends exactly at targetValue.
        while (t <= fadeTime) {
            t += Time.unscaledDeltaTime;
            for (int i = 0; i < images.Length; i++) {
                Color c = images[i].color;
                c.a = Mathf.Lerp(startAlpha[i], targetValue, t / fadeTime);
                images[i].color = c;
            }
            yield return null;
        }
    }
}

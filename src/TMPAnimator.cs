/*
 * Pulses a text field whenever its text changes: over scaleTime unscaled seconds it grows from
 * scale 1 to targetScaleSize and tints toward targetColor, then snaps back to scale 1 and the
 * color captured in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class TMPAnimator : MonoBehaviour
{
    [SerializeField] private float targetScaleSize;
    [SerializeField] private float scaleTime;
    [SerializeField] private Color targetColor;
    TextMeshProUGUI textField;
    string currentText;
    Color baseColor;
    bool coroutineRunning = false;
    bool breakCoroutine = false;

    private void Awake()
    {
        textField = GetComponent<TextMeshProUGUI>();
        currentText = textField.text;
        baseColor = textField.color;
    }

    private void Update()
    {
        if (currentText != textField.text)
        {
            // A running pulse is told to stop; the new one waits for it to clear the flag before
            // starting.
            if (coroutineRunning) breakCoroutine = true;
            StartCoroutine(Animate());
            currentText = textField.text;
        }
    }

    private IEnumerator Animate()
    {
        var t = 0f;

        while (breakCoroutine) yield return null;

        coroutineRunning = true;
        textField.transform.localScale = Vector3.one;
        textField.color = baseColor;

        while (t < scaleTime && !breakCoroutine)
        {
            // Unscaled time keeps the pulse going when Time.timeScale is 0. With scaleTime 0.2 and
            // targetScaleSize 1.2, t = 0.1 gives scale 1.1; Lerp clamps, so the last frame stops
            // at the target.
            t += Time.unscaledDeltaTime;

            // Scale
            var currentScale = Mathf.Lerp(1f, targetScaleSize, t / scaleTime);
            textField.transform.localScale = Vector3.one * currentScale;

            // Color
            var currentColor = new Color(Mathf.Lerp(baseColor.r, targetColor.r, t / scaleTime),
                Mathf.Lerp(baseColor.g, targetColor.g, t / scaleTime),
                Mathf.Lerp(baseColor.b, targetColor.b, t / scaleTime),
                Mathf.Lerp(baseColor.a, targetColor.a, t / scaleTime));
            textField.color = currentColor;

            yield return null;
        }

        textField.transform.localScale = Vector3.one;
        textField.color = baseColor;
        coroutineRunning = false;
        breakCoroutine = false;
    }
}

/*
 * Colors a text field by its class when it awakes, in the editor too, and fades its alpha on
 * request. Fade cancels any fade already running on this component before starting the next one.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
[ExecuteInEditMode]
public class TMPHandler : MonoBehaviour
{
    public enum TMPClass
    {
        Normal,
        Dark,
        Highlight
    }

    [SerializeField] private TMPClass textClass;
    [SerializeField] private Color classNormalColor;
    [SerializeField] private Color classDarkColor;
    [SerializeField] private Color classHighlightColor;

    TextMeshProUGUI textField;

    private void Awake()
    {
        textField = GetComponent<TextMeshProUGUI>();

        switch (textClass)
        {
            case TMPClass.Normal:
                textField.color = classNormalColor;
                break;
            case TMPClass.Dark:
                textField.color = classDarkColor;
                break;
            case TMPClass.Highlight:
                textField.color = classHighlightColor;
                break;
        }
    }

    public void Fade(float targetValue, float fadeTime)
    {
        // Stops every coroutine on this component.
        StopAllCoroutines();
        StartCoroutine(AnimateFade(targetValue, fadeTime));
    }

    private IEnumerator AnimateFade(float targetValue, float fadeTime)
    {
        // Wait until ready
        while (textField == null) yield return null;

        // Fading starts from the present alpha, so an interrupted fade continues from where it
        // stopped.
        float startAlpha = textField.color.a;
        float currentTime = 0f;

        while (currentTime <= fadeTime)
        {
            currentTime += Time.unscaledDeltaTime;

            var tempColor = textField.color;
            // With fadeTime 0.5, alpha is halfway after 0.25 s; Lerp clamps, so the last pass
            // lands on targetValue.
            tempColor.a = Mathf.Lerp(startAlpha, targetValue, currentTime / fadeTime);
            textField.color = tempColor;

            yield return null;
        }
    }
}

/*
 * Pulses the transform's uniform scale between 1 and maxScale, each leg lasting transitionTime
 * seconds. It uses unscaled time, so it keeps moving whatever Time.timeScale is.
 */
using UnityEngine;

public class ArrowAnimator : MonoBehaviour {
    [SerializeField]
    private float maxScale, transitionTime;
    private bool isScalingUp = true;
    private float t = 0f;

    void Update() {
        float start = isScalingUp ? 1f : maxScale;
        float end = isScalingUp ? maxScale : 1f;
        t += Time.unscaledDeltaTime;
        this.transform.localScale = Vector3.one * Mathf.Lerp(start, end, t / transitionTime);
        // Lerp clamps its ratio, so at the end of a leg the scale lands exactly on 1 or maxScale.
        // That resets t and reverses direction.
        if (this.transform.localScale.x <= 1f || this.transform.localScale.x >= maxScale) {
            t = 0f;
            isScalingUp = !isScalingUp;
        }
    }
}

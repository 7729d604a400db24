using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the panels that show and hide with a short scale animation. The animation runs on
/// unscaled time, so it also plays while Time.timeScale is about 0. Subclasses declare their own
/// Unity messages; this class declares none.
/// </summary>
public class UIPanel : MonoBehaviour
{
    /// <summary>
    /// The scale of the fully shown panel, read from the transform on first use.
    /// </summary>
    private Vector3 openScale;
    private bool prepared;

    /// <summary>
    /// How far the panel is shown, from 0 (hidden) to 1 (shown).
    /// </summary>
    private float shown;

    /// <summary>
    /// Raised by every open or close, so an animation that was overtaken stops moving the panel.
    /// </summary>
    private int animationId;

    /// <summary>
    /// Shows the panel at once.
    /// </summary>
    public void Open()
    {
        Prepare();
        animationId++;
        SetShown(1);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Activates the panel at once, then the returned routine grows it and calls onOpened. The
    /// routine may run on any object, the panel included.
    /// </summary>
    public IEnumerator OpenAsync(Action onOpened = null)
    {
        Prepare();
        int id = ++animationId;
        SetShown(shown);
        gameObject.SetActive(true);
        return Animate(id, 1, onOpened);
    }

    /// <summary>
    /// Shrinks the panel, deactivates it, then calls onClosed. Run it on another object, or last
    /// in a routine of the panel: the deactivation stops the panel's own routines.
    /// </summary>
    public IEnumerator CloseAsync(Action onClosed = null)
    {
        Prepare();
        return Animate(++animationId, 0, onClosed);
    }

    private void Prepare()
    {
        if (!prepared)
        {
            openScale = transform.localScale == Vector3.zero ? Vector3.one : transform.localScale;
            shown = 1;
            prepared = true;
        }

        if (!gameObject.activeSelf)
        {
            shown = 0;
        }
    }

    private IEnumerator Animate(int id, float target, Action onDone)
    {
        float start = shown;
        // A partly shown panel takes the matching part of the time.
        float duration = GameCore.UIPanelAnimationTime * Mathf.Abs(target - start);
        float time = 0;

        while (time < duration && IsCurrent(id))
        {
            yield return null;
            time += Time.unscaledDeltaTime;
            if (IsCurrent(id))
            {
                SetShown(Mathf.Lerp(start, target, time / duration));
            }
        }

        if (IsCurrent(id))
        {
            SetShown(target);
            if (target == 0)
            {
                gameObject.SetActive(false);
            }
        }

        // The callback comes even when a newer open or close took over the panel.
        onDone?.Invoke();
    }

    private bool IsCurrent(int id)
    {
        return this != null && id == animationId;
    }

    private void SetShown(float value)
    {
        shown = value;
        transform.localScale = openScale * value;
    }
}

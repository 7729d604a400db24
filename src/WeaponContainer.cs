/*
 * Holds per-slot weapon settings and, when mustRotate is set, turns the slot to a configured local
 * rotation for each camera view. Awake subscribes to GameCore.CurrentViewChanged and Start applies
 * the current view once. Each change starts a coroutine that interpolates from the present local
 * rotation to the target over GameCore.WeaponRotationTime, and OnDestroy removes the subscription.
 */
using System.Collections;
using UnityEngine;

public class WeaponContainer : MonoBehaviour
{
    /// <summary>
    /// Fraction of the weapon cooldown, from 0 to 1, by which fire from this container is delayed.
    /// </summary>
    [SerializeField] [Range(0, 1)] private float fireOffsetMultiplier;
    public float FireOffsetMultiplier => fireOffsetMultiplier;
    [SerializeField] [Range(1, 5)] private int weaponIndex;
    public int WeaponIndex => weaponIndex;

    [SerializeField] private bool mustRotate;
    [SerializeField] private Quaternion topViewRotation;
    [SerializeField] private Quaternion sideViewRotation;
    [SerializeField] private Quaternion backViewRotation;

    private void Awake()
    {
        if(mustRotate)
        {
            GameCore.CurrentViewChanged += ViewChanged;
        }
    }

    private void Start()
    {
        if(mustRotate)
        {
            ViewChanged();
        }
    }

    private void ViewChanged()
    {
        // Coroutines cannot start on an inactive object, so view changes while inactive are
        // skipped and the rotation is not updated for them.
        if( ! gameObject.activeInHierarchy)
        {
            return;
        }

        StartCoroutine(RotateWeapon());
    }

    private IEnumerator RotateWeapon()
    {
        Quaternion startRotation = gameObject.transform.localRotation;
        Quaternion endRotation;
        float t = 0;

        // During a transition the target comes from the next flight mode, so the weapon turns
        // toward the view being entered; any other mode ends the routine without rotating.
        if(GameCore.CurrentFlightMode == GameCore.View.Transitioning)
        {
            if(GameCore.NextFlightMode == GameCore.View.TopView)
            {
                endRotation = topViewRotation;
            }
            else if(GameCore.NextFlightMode == GameCore.View.SideView)
            {
                endRotation = sideViewRotation;
            }
            else if(GameCore.NextFlightMode == GameCore.View.BackView)
            {
                endRotation = backViewRotation;
            }
            else yield break;
        }
        else
        {
            if(GameCore.CurrentFlightMode == GameCore.View.TopView)
            {
                endRotation = topViewRotation;
            }
            else if(GameCore.CurrentFlightMode == GameCore.View.SideView)
            {
                endRotation = sideViewRotation;
            }
            else if(GameCore.CurrentFlightMode == GameCore.View.BackView)
            {
                endRotation = backViewRotation;
            }
            else yield break;
        }

        // Quaternion.Lerp clamps its factor to 1, so the last frame, where t may pass the rotation
        // time, lands exactly on the target; with a time of 0.5 at 60 frames a second this takes
        // about 30 frames.
        while(t < GameCore.WeaponRotationTime)
        {
            t += Time.deltaTime;
            gameObject.transform.localRotation = Quaternion.Lerp(startRotation, endRotation, t / GameCore.WeaponRotationTime);
            yield return null;
        }
    }

    private void OnDestroy()
    {
        if(mustRotate)
        {
            GameCore.CurrentViewChanged -= ViewChanged;
        }
    }
}

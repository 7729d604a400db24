using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

/// <summary>
/// PlayerHitEffect class running the stage/player hit and partial heal animation
/// </summary>
public class PlayerHitEffect : MonoBehaviour
{
    [SerializeField] private Color colorDamage;
    [SerializeField] private Color colorHeal;
    [SerializeField] private float transitionTime;
    [SerializeField] private float maxIntensity;

    private Vignette vignette;
    private Health playerHealth;

    /// <summary>
    /// Registering vignette and animation on hit event
    /// </summary>
    private void Awake()
    {
        Volume volumeController = FindObjectOfType<Volume>();
        if (volumeController != null)
        {
            // If there is no Volume or its profile has no Vignette, vignette stays null and every
            // health change only logs.
            volumeController.profile.TryGet<Vignette>(out vignette);
        }
        // The player may spawn after this object, so subscription is polled every 0.2 seconds
        // instead of done once here.
        StartCoroutine(RegisterPlayerHealthChange());
    }

    /// <summary>
    /// Waits for the player and its health component, then subscribes to health changes
    /// </summary>
    private IEnumerator RegisterPlayerHealthChange()
    {
        PlayerInputHandler player = null;
        while (player == null)
        {
            player = FindObjectOfType<PlayerInputHandler>();
            if (player == null)
            {
                yield return new WaitForSeconds(0.2f);
            }
        }

        while (playerHealth == null)
        {
            playerHealth = player.GetComponent<Health>();
            if (playerHealth == null)
            {
                yield return new WaitForSeconds(0.2f);
            }
        }

        playerHealth.HealthAltered += PlayerHealthAltered;
    }

    /// <summary>
    /// Acts on player altered health event, defining colors on vignette coresponding to damage or heal values
    /// </summary>
    /// <param name="value">health value alterated</param>
    private void PlayerHealthAltered(float value)
    {
        // A zero change neither flashes nor plays a sound.
        if (value == 0) return;

        if (vignette == null)
        {
            Debug.Log("Vignette not found");
            return;
        }

        // This stops any running flash and also the registration coroutine, which is done by now
        // because this handler only runs after subscribing.
        StopAllCoroutines();

        if (value < 0)
        {
            vignette.color.value = colorDamage;
            AudioManager.Instance?.PlaySFX(AudioManager.Instance.PlayerHurtSFX);
        }
        else
        {
            vignette.color.value = colorHeal;
            AudioManager.Instance?.PlaySFX(AudioManager.Instance.PlayerHealSFX);
        }

        StartCoroutine(AnimateVignette());
    }

    /// <summary>
    /// Co-routine for animating vignette
    /// </summary>
    private IEnumerator AnimateVignette()
    {
        float t = 0;
        while (t < transitionTime)
        {
            t += Time.deltaTime;
            // With transitionTime 0.5, a frame at t = 0.25 gives half of maxIntensity; the flash
            // takes 2 × transitionTime in total.
            vignette.intensity.value = Mathf.Lerp(0f, maxIntensity, t / transitionTime);
            yield return null;
        }

        t = 0;
        while (t < transitionTime)
        {
            t += Time.deltaTime;

            // The last frame can overshoot t, and Lerp clamps so intensity ends at exactly 0.
            vignette.intensity.value = Mathf.Lerp(maxIntensity, 0, t / transitionTime);

            yield return null;
        }
    }

    private void OnDestroy()
    {
        if (playerHealth != null)
        {
            playerHealth.HealthAltered -= PlayerHealthAltered;
        }
    }
}

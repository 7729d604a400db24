/*
 * Drives a HUD slider that shows the player's shield charge when a shield component is found, or
 * the body's evasion charge otherwise, swaps the icon to match, and plays sounds at shield
 * thresholds. Start launches a polling coroutine that waits for the player, its aircraft, the
 * aircraft's data and its body, then checks the shield once and subscribes to the data's
 * ShieldChanged event. Update does nothing until the body is found.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(Slider))]
public class UISliderEvasionShield : MonoBehaviour
{
    /// <summary>
    /// Seconds GetShieldAndUpdateUI keeps searching for a shield component before it falls back to
    /// the evasion icon.
    /// </summary>
    [SerializeField] private float shieldSearchTimeout;
    Slider slider;
    Aircraft aircraft;
    AircraftBody body;
    AircraftShield shield;
    [SerializeField] private Image IconComponent;
    [SerializeField] private Sprite evasionSprite;
    [SerializeField] private Sprite shieldSprite;
    private float lastValue;

    void Start()
    {
        slider = GetComponent<Slider>();
        IconComponent.sprite = evasionSprite;
        StartCoroutine(SearchPlayerBody());
        lastValue = 0;
    }

    /// <summary>
    /// Each stage polls once per frame and yields even after success, so the search takes at least
    /// three frames.
    /// </summary>
    IEnumerator SearchPlayerBody()
    {
        PlayerInputHandler player;
        do
        {
            player = FindObjectOfType<PlayerInputHandler>();
            yield return null;
        } while (player == null);

        do
        {
            aircraft = player.GetComponent<Aircraft>();
            yield return null;
        } while (aircraft == null);

        while (aircraft.Data == null)
        {
            yield return null;
        }

        do
        {
            body = player.GetComponentInChildren<AircraftBody>();
            yield return null;
        } while (body == null);

        ShieldChanged();

        aircraft.Data.ShieldChanged += ShieldChanged;
    }

    private void ShieldChanged()
    {
        if (aircraft.Data.Shield != null)
        {
            StartCoroutine(GetShieldAndUpdateUI());
        }
    }

    IEnumerator GetShieldAndUpdateUI()
    {
        float t = 0.0f;

        while (body == null) {
            yield return null;
        }
        
        // Searches the body's shield container each frame until a shield is found or
        // shieldSearchTimeout seconds have accumulated.
        do
        {
            t += Time.deltaTime;
            shield = body.ShieldContainer.GetComponentInChildren<AircraftShield>();
            yield return null;
        } while (shield == null && t < shieldSearchTimeout);

        if (shield != null) { 
            IconComponent.sprite = shieldSprite;
        }
        else
        {
            IconComponent.sprite = evasionSprite;
        }
    }

    private void Update()
    {
        if (body == null) {
            return;
        }

        if (shield != null)
        {
            lastValue = slider.value;
            slider.value = shield.ShieldCharge;

            // Sounds fire only on the frame a threshold is crossed: reaching max from below,
            // reaching min, or dropping to or under the warning fraction. With maxValue 100 and a
            // fraction of 0.25, a drop from 26 to 24 plays the warning once. Because of the
            // else-if order, a drop straight to the minimum plays only the consumed sound.
            if (lastValue != slider.maxValue && slider.value == slider.maxValue)
            {
                AudioManager.Instance?.PlaySFX(AudioManager.Instance.ShieldChargedSFX, 1.0f);
            }
            else if (lastValue != slider.minValue && slider.value == slider.minValue)
            {
                AudioManager.Instance?.PlaySFX(AudioManager.Instance.ShieldConsumedSFX, 1.0f);
            }
            else if (lastValue > (slider.maxValue * GameCore.ShieldWarningPercentage) && slider.value <= (slider.maxValue * GameCore.ShieldWarningPercentage))
            {
                AudioManager.Instance?.PlaySFX(AudioManager.Instance.ShieldWarningSFX, 1.0f);
            }
        }
        else
        {
            slider.value = body.EvasionCharge;
        }
    }

    private void OnDestroy()
    {
        // Unsubscribes only if the search got far enough to subscribe.
        if (aircraft?.Data != null)
        {
            aircraft.Data.ShieldChanged -= ShieldChanged;
        }
        StopAllCoroutines();
    }
}

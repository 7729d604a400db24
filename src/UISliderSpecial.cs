using UnityEngine;
using UnityEngine.UI;

//Component that controls UI slider for special action
[RequireComponent(typeof(Slider))]
public class UISliderSpecial : MonoBehaviour
{
    [SerializeField]
    private float specialSearchTimeout; //Interval to set special missing icon if special is missing

    [SerializeField]
    private Image IconComponent; //UI component of the back on the special bar. It is the air of what is being selected

    [SerializeField]
    private Sprite specialSprite; //Icon of special when the aircrat has one

    [SerializeField]
    private Sprite lockedSprite; //Icon of special when the aircrat does not have one

    private Slider slider; //Special action bar
    private Aircraft aircraft; //Current player aircraft
    private AircraftBody body; //Special action's player aircraft body
    private SpecialAction special; //Current player aircraft special action
    private float lastValue; //Last value of the bar

    private void Start()
    {
        slider = GetComponent<Slider>();
        StartCoroutine(SearchPlayerSpecial());
        // Set after starting the coroutine, but the coroutine yields before touching the icon, so
        // this still runs first.
        IconComponent.sprite = lockedSprite;
        lastValue = 0;
    }

    //Update bar value and check if full
    private void Update()
    {
        if (special != null)
        {
            lastValue = slider.value;
            slider.value = special.SpecialCharge;

            // Plays the sound only on the frame the bar first reaches full, not on every frame it
            // stays full.
            if (lastValue != slider.maxValue && slider.value == slider.maxValue)
            {
                AudioManager.Instance?.PlaySFX(AudioManager.Instance.SpecialChargedSFX, 1f);
            }
        }
    }

    //Find aircraft and find in aircraft body the special script and check if an special is equipped
    private System.Collections.IEnumerator SearchPlayerSpecial()
    {
        var t = 0f;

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

        do
        {
            body = player.GetComponentInChildren<AircraftBody>();
            yield return null;

        } while (body == null);

        // Unlike the other lookups this one gives up after specialSearchTimeout seconds, since an
        // aircraft may have no special action at all.
        do
        {
            t += Time.deltaTime;
            special = player.GetComponentInChildren<SpecialAction>();
            yield return null;

        } while (special == null && t < specialSearchTimeout);

        if (special != null)
        {
            IconComponent.sprite = specialSprite;
        }

        // Run once by hand so the icon matches the special action already equipped.
        SpecialChanged();
        aircraft.Data.SpecialChanged += SpecialChanged;
    }

    //Look up after in the body if it has special
    private void SpecialChanged()
    {
        // Removing the special action starts no search, so the icon and bar keep their last state.
        if (aircraft.Data.SpecialAction != null)
        {
            StartCoroutine(GetSpecialAndUpdateUI());
        }
    }

    //Check the body if it has special under the SpecialActionContainer
    private System.Collections.IEnumerator GetSpecialAndUpdateUI()
    {
        float t = 0f;

        while (body == null)
        {
            yield return null;
        }

        do
        {
            t += Time.deltaTime;
            // Searches only under the body's special container, while the first search covers the
            // whole player.
            special = body.SpecialActionContainer.GetComponentInChildren<SpecialAction>();
            yield return null;

        } while (special == null && t < specialSearchTimeout);

        if (special != null)
        {
            IconComponent.sprite = specialSprite;
        }
        else
        {
            IconComponent.sprite = lockedSprite;
        }
    }

    //Unsubscribe to events
    //Also Stop all coroutines on scene unload
    private void OnDestroy()
    {
        if (aircraft?.Data != null)
        {
            aircraft.Data.SpecialChanged -= SpecialChanged;
        }

        // Stops the polling loops so they do not touch this object after it is destroyed.
        StopAllCoroutines();
    }
}

using UnityEngine;
using UnityEngine.UI;

//Component that controls UI slider health
[RequireComponent(typeof(Slider))]
public class UISliderHealth : MonoBehaviour
{
    private Slider slider; //UI slider
    private Health health; //Player's currently selected aircraft health

    private void Start()
    {
        slider = GetComponent<Slider>();
        // The search runs as a coroutine because the player object may be spawned after this
        // component starts, so it is polled once per frame.
        StartCoroutine(SearchPlayerHealth());
    }

    //Searches for the player object and the current player's health.
    //Also subscribes to the created event
    private System.Collections.IEnumerator SearchPlayerHealth()
    {
        PlayerInputHandler player;
        do
        {
            player = FindObjectOfType<PlayerInputHandler>();
            yield return null;

        } while (player == null);

        do
        {
            health = player.GetComponent<Health>();
            yield return null;

        } while (health == null);

        health.HealthAltered += HealthAltered;
        // Called once by hand so the bar shows the current health before any change event fires;
        // the argument is ignored.
        HealthAltered(0f);
    }

    //Updates UI when the health is altered
    private void HealthAltered(float value)
    {
        // Reads the percentage from health rather than using the event argument, so the bar always
        // matches the current total.
        slider.value = health.HealthPercentage;
    }

    //Unsubscribe to events
    private void OnDestroy()
    {
        if (health != null)
        {
            health.HealthAltered -= HealthAltered;
        }
    }

}

using UnityEngine;
using UnityEngine.UI;

//Component that controls UI slider for primary object
[RequireComponent(typeof(Slider))]
public class UISliderPrimaryFire : MonoBehaviour
{
    [SerializeField]
    private Slider bulletsSlider; //Slider of reload/second ammo bar

    private Slider slider; //First ammo bar slider
    private AircraftWeaponsController controller; //Object that controls the current aircraft primary weapon's reload and ammo
    
    private void Start()
    {
        slider = GetComponent<Slider>();
        // Polled as a coroutine because the player may not exist yet when this starts.
        StartCoroutine(SearchPlayerPrimaryWeapon());
    }

    //Updates UI data when player is loaded
    //Searches for current aircraft primary weapon controller
    private System.Collections.IEnumerator SearchPlayerPrimaryWeapon()
    {
        PlayerInputHandler player;
        do
        {
            player = FindObjectOfType<PlayerInputHandler>();
            yield return null;
        } while (player == null);

        var body = player.GetComponentInChildren<AircraftBody>();
        // Assumes the body and its primary container exist as soon as the player is found; there
        // is no retry here.
        controller = body.PrimaryWeaponsContainer.GetComponent<AircraftWeaponsController>();
    }

    //Update UI data if the controller is not null
    private void Update()
    {
        // Until the coroutine finds the controller, both bars keep whatever values they were given
        // in the editor.
        if (controller == null)
        {
            return;
        }

        slider.value = controller.FireCharge;
        bulletsSlider.value = controller.BulletsPercentage;
    }

}

using UnityEngine;
using UnityEngine.UI;

//Component that controls UI slider for special weapon
[RequireComponent(typeof(Slider))]
public class UISliderSecondaryFire : MonoBehaviour
{
    [SerializeField]
    private float weaponSearchTimeout; //Interval to set special missing icon if secondary weapon is missing

    [SerializeField]
    private Slider bulletsSlider; //Slider of reload/second ammo bar

    [SerializeField]
    private Image IconComponent; //UI component of the back on the special bar. It is the air of what is being selected

    [SerializeField]
    private Sprite WeaponSprite; //The icon to display when there is a special weapon

    [SerializeField]
    private Sprite lockedSprite; //The icon to display when there is no special weapon and it is combined with black color.

    private Slider slider; //First ammo bar slider
    private Aircraft aircraft; //Current player aircraft
    private AircraftBody body; //Current player aircraft body
    private AircraftWeaponsController controller; //Object that controls the current aircraft secondary weapon's reload and ammo
    private bool weaponFound; //Is false when there is no weapon

    private void Start()
    {
        slider = GetComponent<Slider>();
        // Starts locked so the bar shows no weapon until a secondary weapon is confirmed.
        IconComponent.sprite = lockedSprite;
        StartCoroutine(SearchPlayerSecondaryWeapon());
    }

    //Updates UI data when player is loaded
    //Searches for current aircraft secondary weapon and subscribes to events
    private System.Collections.IEnumerator SearchPlayerSecondaryWeapon()
    {
        PlayerInputHandler player;
        do
        {
            player = FindObjectOfType<PlayerInputHandler>();
            yield return null;
        } while (player == null);

        body = player.GetComponentInChildren<AircraftBody>();
        // Unlike the aircraft lookup below, the body is fetched once with no retry, so it must
        // exist when the player is found.
        controller = body.SecondaryWeaponsContainer.GetComponent<AircraftWeaponsController>();

        do
        {
            aircraft = player.gameObject.GetComponent<Aircraft>();
            yield return null;

        } while (aircraft == null || aircraft.Data == null);

        // The loop above also waits for the aircraft data, so Data is assigned from here on.
        if(aircraft.Data?.SecondaryWeapon != null)
        {
            IconComponent.sprite = WeaponSprite;
            weaponFound = true;
        }

        // Run once by hand so the icon reflects the weapon already equipped, not only later
        // changes.
        WeaponChanged();
        aircraft.Data.SecWpnChanged += WeaponChanged;
    }

    //Check if it is null for safety
    private void WeaponChanged ()
    {
        // When the secondary weapon is removed nothing runs here, so the icon and bars keep their
        // last state.
        if(aircraft.Data.SecondaryWeapon != null)
        {
            StartCoroutine(GetWeaponAndUpdateUI());
        }
    }

    //Get the weapon on the secondary bodies and update ui image icon
    private System.Collections.IEnumerator GetWeaponAndUpdateUI()
    {
        float t = 0f;
        // Waits for the body, since a change event could in principle arrive before the search
        // coroutine stored it.
        while (body == null)
        {
            yield return null;
        }

        Weapon weapon;
        // The weapon object may be spawned a few frames after the data changes, so it is polled
        // until found or until the timeout passes. With a zero timeout the loop still runs once.
        do
        {
            t += Time.deltaTime;
            weapon = body.SecondaryWeaponsContainer.GetComponentInChildren<Weapon>();
            yield return null;

        } while (weapon == null && t < weaponSearchTimeout);

        if(weapon != null)
        {
            IconComponent.sprite = WeaponSprite;
            weaponFound = true;
        } else
        {
            IconComponent.sprite = lockedSprite;
            weaponFound = false;
        }
    }

    //Update UI data if the controller is not null
    private void Update()
    {
        // The bars only follow the controller while a weapon object was found.
        if(!weaponFound)
        {
            return;
        }

        slider.value = controller.FireCharge;
        bulletsSlider.value = controller.BulletsPercentage;
    }

    //Unsubscribe to events
    private void OnDestroy()
    {
        if (aircraft?.Data != null)
        {
            aircraft.Data.SecWpnChanged -= WeaponChanged;
        }
    }

}

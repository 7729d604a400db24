using System.Collections.Generic;
using UnityEngine;

//Panel to manage UI power up choice data
public class UIStagePowerUpManager : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> cardSlots = new List<GameObject>(); //Panels that will be filled by a choice

    [SerializeField]
    private UIPowerUpCard cardPrefab; //Prefab that will be instantiated as a panel

    public enum ShopItems
    {
        Empty,
        Body,
        Wings, 
        PrimaryWeapon, 
        SecondaryWeapon, 
        SpecialAction, 
        Shield,
        Coin
    }

    //Event to alert upper panel that it is closed
    public event System.Action PowerUpPanelClosed;

    //Fill card with data
    protected void Start()
    {
        // Assumes the player already exists when this panel starts; it does not wait for it.
        var player = FindObjectOfType<PlayerInputHandler>();
        var aircraft = player.GetComponent<Aircraft>();

        //Grab the parts that the player has
        List<ShopItems> availableItemsList = new List<ShopItems>();

        CheckAvailableItem(availableItemsList, aircraft.Data.Body, aircraft.Data.BodyLevel, ShopItems.Body);
        CheckAvailableItem(availableItemsList, aircraft.Data.Wings, aircraft.Data.WingsLevel, ShopItems.Wings);
        CheckAvailableItem(availableItemsList, aircraft.Data.PrimaryWeapon, aircraft.Data.PrimaryWeaponLevel, ShopItems.PrimaryWeapon);
        CheckAvailableItem(availableItemsList, aircraft.Data.SecondaryWeapon, aircraft.Data.SecondaryWeaponLevel, ShopItems.SecondaryWeapon);
        CheckAvailableItem(availableItemsList, aircraft.Data.Shield, aircraft.Data.ShieldLevel, ShopItems.Shield);
        CheckAvailableItem(availableItemsList, aircraft.Data.SpecialAction, aircraft.Data.SpecialActionLevel, ShopItems.SpecialAction);
                
        // Cards fill slots in list order, so the order of the checks above decides where each part
        // appears; extra items beyond the slot count are dropped.
        for (int i = 0; i < availableItemsList.Count && i < cardSlots.Count; i++)
        {
            GameObject card = Instantiate(cardPrefab.gameObject, cardSlots[i].transform);
            card.GetComponent<UIPowerUpCard>().Fill(availableItemsList[i], aircraft);
        }

        // Menu navigation and the cancel action are only enabled once the cards exist.
        GetComponent<MenuNavigator>().enabled = true;
        GameCore.PlayerInput.Menu.Cancel.Enable();
        GameCore.PlayerInput.Menu.Cancel.performed += Cancel_performed;
    }

    //Create instances of a generic list of ShopItems enum that contains part name elements
    private void CheckAvailableItem(List<ShopItems> availableItems, object aircraftPart, int level, ShopItems item)
    {
        // A missing part gives an Empty card, a part at level 10 or above gives Coin instead of an
        // upgrade; every call adds exactly one item, so there are always six.
        if (aircraftPart != null)
        {
            if (level < GameCore.MaxAircraftPartLevel)
            {
                availableItems.Add(item);
            }
            else
            {
                availableItems.Add(ShopItems.Coin);
            }
        }
        else
        {
            availableItems.Add(ShopItems.Empty);
        }
    }

    //Alert the upper panel that it closed
    private void Cancel_performed(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        PowerUpPanelClosed?.Invoke();
        // Unsubscribes after the first cancel, so a second press does not raise the event again.
        GameCore.PlayerInput.Menu.Cancel.performed -= Cancel_performed;
    }

    //Lets go of the input action when the panel is destroyed without a cancel
    private void OnDestroy()
    {
        GameCore.PlayerInput.Menu.Cancel.performed -= Cancel_performed;
    }

}

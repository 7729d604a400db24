/*
 * Fills a fixed set of menu entries with the owned parts an aircraft can fit in one equipment
 * slot. A stats panel compares the equipped part with the highlighted entry. Fill records the
 * aircraft, the slot, and the equipped part with its level. It then writes part and level into
 * MenuItems in order, clears the rest and activates the panel for the slot. OnEnable reloads the
 * scroll content and calls Navigate, which compares against MenuItems[selectedIndex], so Fill's
 * fields need to be set before the object is enabled. OnDisable clears the entries and hides every
 * panel.
 */
using UnityEngine;
using UnityEngine.Localization.Tables;
using UnityEngine.UI;

public class WorkshopItemMenuNavigator : MenuNavigator
{
    [SerializeField]
    private AircraftPartMenuItem[] MenuItems;
    [SerializeField]
    private ScrollViewContentAutoScroll contentScroll;
    [SerializeField]
    private UIAircraftPartBody bodyStats;
    [SerializeField]
    private UIAircraftPartWings wingsStats;
    [SerializeField]
    private UIAircraftPartWeapon primWpnStats;
    [SerializeField]
    private UIAircraftPartWeapon secWpnStats;
    [SerializeField]
    private UIAircraftPartShield shieldStats;
    [SerializeField]
    private UIAircraftPartSpecial specialStats;

    AircraftData aircraftData;
    AircraftPartData equippedPart;
    GameCore.EquipmentSlot equipmentSlot;
    int equippedPartLevel;
    bool isBody;
    bool isWings;
    bool isPrimWpn;
    bool isSecWpn;
    bool isShield;
    bool isSpecial;


    /// <summary>
    /// A slot outside the six listed leaves entries empty and equippedPart unchanged, so every menu
    /// item is cleared.
    /// </summary>
    public void Fill(AircraftData data, GameCore.EquipmentSlot slot)
    {
        System.Collections.Generic.List<AircraftPartData> entries = new System.Collections.Generic.List<AircraftPartData>();

        // i counts the filled menu items and carries on into the clearing loop after the foreach.
        int i = 0;

        if (slot == GameCore.EquipmentSlot.Body)
        {
            equippedPart = data.Body;
            equippedPartLevel = data.BodyLevel;
            entries = GameCore.AircraftPartsDB.PartList.FindAll(x =>
                       x is AircraftBodyData &&
                       x.Family == data.Family);
        }
        else if (slot == GameCore.EquipmentSlot.Wings)
        {
            equippedPart = data.Wings;
            equippedPartLevel = data.WingsLevel;
            entries = GameCore.AircraftPartsDB.PartList.FindAll(x =>
                       x is AircraftWingsData &&
                       x.Family == data.Family);
        }
        else if (slot == GameCore.EquipmentSlot.PrimaryWeapon)
        {
            equippedPart = data.PrimaryWeapon;
            equippedPartLevel = data.PrimaryWeaponLevel;
            // When the family allows weapon swap, weapons of either slot qualify; otherwise only
            // primary-slot weapons do.
            entries = GameCore.AircraftPartsDB.PartList.FindAll(x =>
                       x is AircraftWeaponData &&
                       x.Family == data.Family &&
                      (x.Family.AllowWeaponSwap || (x as AircraftWeaponData).Slot == AircraftWeaponData.WeaponSlot.Primary));
        }
        else if (slot == GameCore.EquipmentSlot.SecondaryWeapon)
        {
            equippedPart = data.SecondaryWeapon;
            equippedPartLevel = data.SecondaryWeaponLevel;
            entries = GameCore.AircraftPartsDB.PartList.FindAll(x =>
                       x is AircraftWeaponData &&
                       x.Family == data.Family &&
                      (x.Family.AllowWeaponSwap || (x as AircraftWeaponData).Slot == AircraftWeaponData.WeaponSlot.Secondary));
        }
        else if (slot == GameCore.EquipmentSlot.Shield)
        {
            equippedPart = data.Shield;
            equippedPartLevel = data.ShieldLevel;
            entries = GameCore.AircraftPartsDB.PartList.FindAll(x =>
                       x is AircraftShieldData &&
                       x.Family == data.Family);
        }
        else if (slot == GameCore.EquipmentSlot.SpecialAction)
        {
            equippedPart = data.SpecialAction;
            equippedPartLevel = data.SpecialActionLevel;
            entries = GameCore.AircraftPartsDB.PartList.FindAll(x =>
                       x is SpecialActionData &&
                       x.Family == data.Family);
        }

        aircraftData = data;
        equipmentSlot = slot;

        isBody = slot == GameCore.EquipmentSlot.Body;
        isWings = slot == GameCore.EquipmentSlot.Wings;
        isPrimWpn = slot == GameCore.EquipmentSlot.PrimaryWeapon;
        isSecWpn = slot == GameCore.EquipmentSlot.SecondaryWeapon;
        isShield = slot == GameCore.EquipmentSlot.Shield;
        isSpecial = slot == GameCore.EquipmentSlot.SpecialAction;


        foreach (var part in entries)
        {
            // Stops once every menu item holds a part; any further entries are dropped.
            if (i >= MenuItems.Length)
                break;

            // With weapon swap, the weapon already fitted in the other slot is skipped so it
            // cannot be picked for both.
            if (aircraftData.Family.AllowWeaponSwap && 
                ((equipmentSlot == GameCore.EquipmentSlot.PrimaryWeapon && part == aircraftData.SecondaryWeapon) ||
                (equipmentSlot == GameCore.EquipmentSlot.SecondaryWeapon && part == aircraftData.PrimaryWeapon)))
                continue;

            var invItem = GameCore.CurrentPilot.AdventureData.InventoryItems.Find(x => x.AircraftPartID == part.ID);
            // Only owned parts are listed, each with the pilot's level for it; unowned parts do
            // not advance i.
            if (invItem != null)
            {
                MenuItems[i].ItemData = part;
                MenuItems[i].ItemLevel = invItem.Level;
                i++;
            }
        }
        
        // Clears items left over from an earlier Fill. Example: with 5 items and 2 owned parts,
        // items 2 to 4 are set to null.
        for (; i < MenuItems.Length; i++)
        {
            MenuItems[i].ItemData = null;
        }

        bodyStats.gameObject.SetActive(isBody);
        wingsStats.gameObject.SetActive(isWings);
        primWpnStats.gameObject.SetActive(isPrimWpn);
        secWpnStats.gameObject.SetActive(isSecWpn);
        shieldStats.gameObject.SetActive(isShield);
        specialStats.gameObject.SetActive(isSpecial);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Items are loaded before Navigate so the comparison reads filled entries.
        contentScroll.LoadItems();
        Navigate();
    }

    protected override void Navigate(bool playSound = true)
    {
        base.Navigate(playSound);

        if (isBody)
        {
            // If the selected entry is empty or of another type, the as cast passes null as the
            // compared part.
            bodyStats.SetComparisonData(equippedPart as AircraftBodyData, equippedPartLevel, MenuItems[selectedIndex].ItemData as AircraftBodyData, MenuItems[selectedIndex].ItemLevel);
        }
        else if (isWings)
        {
            wingsStats.SetComparisonData(equippedPart as AircraftWingsData, equippedPartLevel, false, MenuItems[selectedIndex].ItemData as AircraftWingsData, MenuItems[selectedIndex].ItemLevel);
        }
        else if (isPrimWpn)
        {
            primWpnStats.SetComparisonData(equippedPart as AircraftWeaponData, equippedPartLevel, MenuItems[selectedIndex].ItemData as AircraftWeaponData, MenuItems[selectedIndex].ItemLevel);
        }
        else if (isSecWpn)
        {
            secWpnStats.SetComparisonData(equippedPart as AircraftWeaponData, equippedPartLevel, MenuItems[selectedIndex].ItemData as AircraftWeaponData, MenuItems[selectedIndex].ItemLevel);
        }
        else if (isShield)
        {
            shieldStats.SetComparisonData(equippedPart as AircraftShieldData, equippedPartLevel, MenuItems[selectedIndex].ItemData as AircraftShieldData, MenuItems[selectedIndex].ItemLevel);
        }
        else if (isSpecial)
        {
            specialStats.SetComparisonData(equippedPart as SpecialActionData, equippedPartLevel, MenuItems[selectedIndex].ItemData as SpecialActionData, MenuItems[selectedIndex].ItemLevel);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Because the entries are cleared on disable, Fill has to run again before the next
        // enable.
        for (int i = 0; i < MenuItems.Length; i++)
        {
            MenuItems[i].ItemData = null;
        }

        bodyStats.gameObject.SetActive(false);
        wingsStats.gameObject.SetActive(false);
        primWpnStats.gameObject.SetActive(false);
        secWpnStats.gameObject.SetActive(false);
        shieldStats.gameObject.SetActive(false);
        specialStats.gameObject.SetActive(false);
    }
}

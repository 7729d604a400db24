using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.Localization;

/// <summary>
/// One row of the workshop aircraft editor. While the row (or a child of it) is the selected
/// object, Menu.Move left/right steps through the owned parts that fit its slot, Menu.Confirm sets
/// the shown part and Menu.Info asks to upgrade it.
/// </summary>
public class UIEquipmentSlot : MonoBehaviour
{
    public delegate void EquipmentChangeDelegate(EquipmentSlot slot, AircraftPartMenuItem item);

    /// <summary>
    /// Raised when browsing shows another part; an optional slot's "none" is an item with a null
    /// ItemData.
    /// </summary>
    public event EquipmentChangeDelegate EquipmentChanged;
    public event EquipmentChangeDelegate EquipmentSet;
    /// <summary>
    /// Raised only for an actual part the score can pay to upgrade, never for "none" or an empty slot.
    /// </summary>
    public event EquipmentChangeDelegate EquipmentUpgradeRequest;

    [SerializeField] private EquipmentSlot equipmentSlot;
    [SerializeField] private TextMeshProUGUI partNameText;
    [SerializeField] private TextMeshProUGUI levelText;

    private readonly List<AircraftPartMenuItem> items = new List<AircraftPartMenuItem>();
    /// <summary>
    /// Index of the shown item; -1 while a required slot of a new aircraft has no part yet.
    /// </summary>
    private int currentIndex = -1;

    private AircraftPartMenuItem CurrentItem
    {
        get { return currentIndex >= 0 && currentIndex < items.Count ? items[currentIndex] : null; }
    }

    private bool IsOptional
    {
        get
        {
            GameCore.EquipmentSlot s = equipmentSlot.EquipSlot;
            return s == GameCore.EquipmentSlot.SecondaryWeapon || s == GameCore.EquipmentSlot.Shield || s == GameCore.EquipmentSlot.SpecialAction;
        }
    }

    private void OnEnable()
    {
        GameCore.PlayerInput.Menu.Move.performed += Move;
        GameCore.PlayerInput.Menu.Confirm.performed += Confirm;
        GameCore.PlayerInput.Menu.Info.performed += Info;
    }

    private void OnDisable()
    {
        GameCore.PlayerInput.Menu.Move.performed -= Move;
        GameCore.PlayerInput.Menu.Confirm.performed -= Confirm;
        GameCore.PlayerInput.Menu.Info.performed -= Info;
    }

    /// <summary>
    /// Lists the owned parts for this slot and shows the part the aircraft has in it.
    /// </summary>
    public void Fill(AircraftData data)
    {
        BuildItems(data);

        AircraftPartData equipped = GetPart(data);
        currentIndex = items.FindIndex(x => x.ItemData == equipped);
        // A fitted part missing from the list (not owned) is still shown, at the aircraft's level.
        if (currentIndex < 0 && equipped != null)
        {
            items.Add(new AircraftPartMenuItem(equipped, GetLevel(data)));
            currentIndex = items.Count - 1;
        }
        Refresh();
    }

    /// <summary>
    /// For a new aircraft: the slot starts empty ("none" for an optional slot, nothing otherwise).
    /// </summary>
    public void FillNew(AircraftData data)
    {
        BuildItems(data);
        currentIndex = IsOptional ? 0 : -1;
        Refresh();
    }

    #region INPUT FUNCTIONS
    private void Move(InputAction.CallbackContext ctx)
    {
        Vector2 input = ctx.ReadValue<Vector2>();
        if (Mathf.Abs(input.x) <= 0.5f || !IsSelected() || items.Count == 0) return;

        int newIndex;
        if (input.x > 0) newIndex = currentIndex >= items.Count - 1 ? 0 : currentIndex + 1;
        else newIndex = currentIndex <= 0 ? items.Count - 1 : currentIndex - 1;
        if (newIndex == currentIndex) return;

        currentIndex = newIndex;
        Refresh();
        AudioManager.Instance?.PlaySFX(AudioManager.Instance.NavigationSFX, 1f);
        EquipmentChanged?.Invoke(equipmentSlot, CurrentItem);
    }

    private void Confirm(InputAction.CallbackContext ctx)
    {
        if (CurrentItem == null || !IsSelected()) return;
        EquipmentSet?.Invoke(equipmentSlot, CurrentItem);
    }

    private void Info(InputAction.CallbackContext ctx)
    {
        if (CurrentItem?.ItemData == null || !IsSelected()) return;
        // As in the inventory, an upgrade that costs nothing or more than the score is refused.
        int cost = CurrentItem.ItemData.Family.GetLevelUpCostAtLevel(CurrentItem.ItemLevel);
        if (cost == 0 || GameCore.CurrentPilot.AdventureData.Score < cost) AudioManager.Instance?.PlaySFX(AudioManager.Instance.CancelSFX, 1f);
        else EquipmentUpgradeRequest?.Invoke(equipmentSlot, CurrentItem);
    }
    #endregion

    /// <summary>
    /// True while the selected object is this row or one of its children.
    /// </summary>
    private bool IsSelected()
    {
        if (!isActiveAndEnabled || EventSystem.current == null) return false;
        GameObject selected = EventSystem.current.currentSelectedGameObject;
        return selected != null && selected.GetComponentInParent<UIEquipmentSlot>() == this;
    }

    /// <summary>
    /// Optional slots start with "none"; then every owned part the aircraft's setters would accept
    /// (same family unless it allows mixing; the right weapon slot unless it allows swapping),
    /// leaving out the weapon fitted in the other weapon slot, each at its inventory level.
    /// </summary>
    private void BuildItems(AircraftData data)
    {
        items.Clear();
        if (IsOptional) items.Add(new AircraftPartMenuItem(null, 0));
        if (data == null || data.Family == null || GameCore.AircraftPartsDB == null || GameCore.CurrentPilot?.AdventureData?.InventoryItems == null) return;

        GameCore.EquipmentSlot slot = equipmentSlot.EquipSlot;
        ShipFamily family = data.Family;
        foreach (AircraftPartData part in GameCore.AircraftPartsDB.PartList)
        {
            if (part == null || !(family.AllowFamilyMix || part.Family == family)) continue;

            bool fits;
            if (slot == GameCore.EquipmentSlot.Body) fits = part is AircraftBodyData;
            else if (slot == GameCore.EquipmentSlot.Wings) fits = part is AircraftWingsData;
            else if (slot == GameCore.EquipmentSlot.Shield) fits = part is AircraftShieldData;
            else if (slot == GameCore.EquipmentSlot.SpecialAction) fits = part is SpecialActionData;
            else
            {
                AircraftWeaponData weapon = part as AircraftWeaponData;
                bool primary = slot == GameCore.EquipmentSlot.PrimaryWeapon;
                AircraftWeaponData.WeaponSlot wanted = primary ? AircraftWeaponData.WeaponSlot.Primary : AircraftWeaponData.WeaponSlot.Secondary;
                fits = weapon != null &&
                       (family.AllowWeaponSwap || weapon.Slot == wanted) &&
                       !(family.AllowWeaponSwap && weapon == (primary ? data.SecondaryWeapon : data.PrimaryWeapon));
            }
            if (!fits) continue;

            InventoryItemData owned = GameCore.CurrentPilot.AdventureData.InventoryItems.Find(x => x.AircraftPartID == part.ID);
            if (owned != null) items.Add(new AircraftPartMenuItem(part, owned.Level));
        }
    }

    private AircraftPartData GetPart(AircraftData data)
    {
        if (data == null) return null;
        switch (equipmentSlot.EquipSlot)
        {
            case GameCore.EquipmentSlot.Body: return data.Body;
            case GameCore.EquipmentSlot.Wings: return data.Wings;
            case GameCore.EquipmentSlot.PrimaryWeapon: return data.PrimaryWeapon;
            case GameCore.EquipmentSlot.SecondaryWeapon: return data.SecondaryWeapon;
            case GameCore.EquipmentSlot.Shield: return data.Shield;
            default: return data.SpecialAction;
        }
    }

    private int GetLevel(AircraftData data)
    {
        switch (equipmentSlot.EquipSlot)
        {
            case GameCore.EquipmentSlot.Body: return data.BodyLevel;
            case GameCore.EquipmentSlot.Wings: return data.WingsLevel;
            case GameCore.EquipmentSlot.PrimaryWeapon: return data.PrimaryWeaponLevel;
            case GameCore.EquipmentSlot.SecondaryWeapon: return data.SecondaryWeaponLevel;
            case GameCore.EquipmentSlot.Shield: return data.ShieldLevel;
            default: return data.SpecialActionLevel;
        }
    }

    /// <summary>
    /// Shows the current part's name and level; "none" shows the Empty text, an empty required
    /// slot shows nothing.
    /// </summary>
    private void Refresh()
    {
        AircraftPartMenuItem item = CurrentItem;
        LocalizedString name = item == null ? null : item.ItemData != null ? item.ItemData.Name : GameCore.StatsDictionary.Empty;
        partNameText.text = name != null ? name.GetLocalizedString() : "";
        levelText.text = item?.ItemData == null ? "" : UIPartMainInfo.LevelLabel() + item.ItemLevel;
    }
}

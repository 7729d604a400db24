/*
 * Shows the pilot's owned aircraft parts as a row of 3D models and lets the player step through
 * them and buy level upgrades with score. Start builds three index-aligned lists of models, part
 * data and inventory entries, aims the camera at the first model and wires Menu input. Navigation
 * moves selectedItemIndex with wrap-around, and ChangeItem glides the camera to that model, shows
 * the one matching upgrade panel and records its cost. Confirming detaches the input handlers
 * while a yes/no choice is open; UpgradeResponse spends the cost, raises the level and reattaches
 * them. isTransitioning blocks input while the camera moves.
 */
using static GameCore;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

public class InventoryHandler : MonoBehaviour
{
    [SerializeField]
    private Vector3 itemPosition;
    [SerializeField]
    private Quaternion itemRotation;
    [SerializeField]
    private float itemDistance;
    [SerializeField]
    private Camera mainCamera;
    [SerializeField]
    private Vector3 cameraPositionOffset;
    [SerializeField]
    private float transitionTime;
    [SerializeField]
    private UIAircraftPartBody BodyUpgradeSlot;
    [SerializeField]
    private UIAircraftPartWings WingsUpgradeSlot;
    [SerializeField]
    private UIAircraftPartWeapon PrimWpnUpgradeSlot;
    [SerializeField]
    private UIAircraftPartWeapon SecWpnUpgradeSlot;
    [SerializeField]
    private UIAircraftPartShield ShieldUpgradeSlot;
    [SerializeField]
    private UIAircraftPartSpecial SpecialUpgradeSlot;
    [SerializeField]
    private Image FamilyLogo;
    [SerializeField] 
    private UIAdventurePlayerInfo playerInfo;

    /// <summary>
    /// Index into all three parallel lists; NavigateItems keeps it in range by wrapping around.
    /// </summary>
    protected int selectedItemIndex;
    /// <summary>
    /// aircraftPartsData, inventoryItems and gameObjects are filled together in InstantiateItems,
    /// so one index refers to one part's data, its ownership entry and its model.
    /// </summary>
    private List<AircraftPartData> aircraftPartsData;
    private List<InventoryItemData> inventoryItems;
    private List<GameObject> gameObjects;
    /// <summary>
    /// True while the camera coroutine runs; NavigateItems and SelectItem ignore input during that
    /// time.
    /// </summary>
    private bool isTransitioning;
    /// <summary>
    /// Upgrade cost of the selected item, as returned by its panel in ChangeItem; SelectItem
    /// refuses the upgrade when this is zero.
    /// </summary>
    private int currentCost;

    private void Awake()
    {
        // Turns off all input until Start has built the items and subscribed the handlers; Start
        // then enables only the Menu map.
        PlayerInput.Disable();
    }

    private void Start()
    {
        InstantiateItems();

        // The camera is placed straight onto the first model, so the first ChangeItem glide starts
        // at its destination. With no owned parts ChangeItem is skipped, because it indexes the
        // lists without checking their length.
        if (gameObjects.Count > 0)
        {
            mainCamera.transform.position = gameObjects[0].transform.position + cameraPositionOffset;
            mainCamera.transform.LookAt(gameObjects[0].transform);
            selectedItemIndex = 0;
            ChangeItem();
        }
        
        // Handlers are added here, removed and re-added around the choice panel, and removed on
        // close. Each add must be matched by a removal, or one input would run its handler twice.
        PlayerInput.Menu.Enable();
        PlayerInput.Menu.Move.performed += NavigateItems;
        PlayerInput.Menu.Confirm.performed += SelectItem;
        PlayerInput.Menu.Cancel.performed += CloseScene;

        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(PlayerInput.Menu.Move, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_ChooseItem"), Restrictions.Horizontal);
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(PlayerInput.Menu.Cancel, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_CloseInventory"));
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(PlayerInput.Menu.Confirm, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Upgrade"));
    }

    private void InstantiateItems()
    {
        // Filter and slot are local values set right here, so of the branches below only the Body
        // one is taken.
        ShipFamily familyFilter = null;
        var equipmentSlot = GameCore.EquipmentSlot.Body;

        List<AircraftPartData> entries;

        if (equipmentSlot == GameCore.EquipmentSlot.Body)
        {
            entries = AircraftPartsDB.PartList.FindAll(x =>
                      x is AircraftBodyData &&
                      familyFilter ? x.Family == familyFilter : true);
        }
        else if (equipmentSlot == GameCore.EquipmentSlot.Wings)
        {
            entries = AircraftPartsDB.PartList.FindAll(x =>
                      x is AircraftWingsData &&
                      familyFilter ? x.Family == familyFilter : true);
        }
        else if (equipmentSlot == GameCore.EquipmentSlot.PrimaryWeapon)
        {
            entries = AircraftPartsDB.PartList.FindAll(x =>
                      x is AircraftWeaponData &&
                      (x as AircraftWeaponData).Slot == AircraftWeaponData.WeaponSlot.Primary &&
                      familyFilter ? x.Family == familyFilter : true);
        }
        else if (equipmentSlot == GameCore.EquipmentSlot.SecondaryWeapon)
        {
            entries = AircraftPartsDB.PartList.FindAll(x =>
                      x is AircraftWeaponData &&
                     (x as AircraftWeaponData).Slot == AircraftWeaponData.WeaponSlot.Secondary &&
                      familyFilter ? x.Family == familyFilter : true);
        }
        else if (equipmentSlot == GameCore.EquipmentSlot.Shield)
        {
            entries = AircraftPartsDB.PartList.FindAll(x =>
                      x is AircraftShieldData &&
                      familyFilter ? x.Family == familyFilter : true);
        }
        else if (equipmentSlot == GameCore.EquipmentSlot.SpecialAction)
        {
            entries = AircraftPartsDB.PartList.FindAll(x =>
                      x is SpecialActionData &&
                      familyFilter ? x.Family == familyFilter : true);
        }
        else
        { 
            entries = AircraftPartsDB.PartList.FindAll(x =>
                     (familyFilter ? x.Family == familyFilter : true));
        }

        // Models from an earlier call are destroyed before the lists are replaced, so
        // RefreshAircrafts leaves no stale models in the scene.
        if (gameObjects != null)
        {
            for (int i = gameObjects.Count - 1; i >= 0; i--)
            {
                Destroy(gameObjects[i]);
            }
        }

        gameObjects = new List<GameObject>();
        aircraftPartsData = new List<AircraftPartData>();
        inventoryItems = new List<InventoryItemData>();

        // Models are laid out along X from 0, itemDistance apart; itemPosition supplies only Y and
        // Z. Example: an itemDistance of 3 places three owned parts at X = 0, 3 and 6.
        float posX = 0;

        for (int i = 0; i < entries.Count; i++)
        {
            AircraftPartData _part = entries[i];
            // Ownership is checked by part ID; a part with no inventory entry is skipped and takes
            // no X slot.
            var invItem = CurrentPilot.AdventureData.InventoryItems.Find(x => x.AircraftPartID == _part.ID);

            if (invItem != null)
            {
                Vector3 pos = new Vector3(posX, itemPosition.y, itemPosition.z);
                var itemGO = Instantiate(_part.GameObject);
                var animator = itemGO.GetComponent<Animator>();

                if (animator != null)
                {
                    // Disabling the Animator keeps the display copy in its spawned pose.
                    animator.enabled = false;
                }

                itemGO.transform.position = pos;
                itemGO.transform.rotation = itemRotation;
                gameObjects.Add(itemGO);
                aircraftPartsData.Add(_part);
                inventoryItems.Add(invItem);
                posX += itemDistance;
            }
        }
    }

    /// <summary>
    /// Rebuilds the models and lists, then refreshes the view for the current selectedItemIndex,
    /// which is not reset.
    /// </summary>
    protected void RefreshAircrafts()
    {
        InstantiateItems();
        ChangeItem();
    }

    protected AircraftPartData GetAircraftPartData(int index)
    {
        // Returns null for an index outside the list instead of throwing.
        if (index >= 0 && index < aircraftPartsData.Count)
        {
            return aircraftPartsData[index];
        }
        else
        {
            return null;
        }
    }

    private void NavigateItems(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        // Input is ignored while the camera moves, so the selection cannot change before LookAt
        // aims at it. It is also ignored when there is nothing to select.
        if (isTransitioning || gameObjects.Count == 0)
        {
            return;
        }

        var nav = obj.ReadValue<Vector2>();

        // Only horizontal input beyond ±0.5 counts, and the selection wraps. Example: with 3
        // items, right from index 2 goes to 0, and left from 0 goes to 2.
        if (nav.x > 0.5f) //right
        {
            if(selectedItemIndex == gameObjects.Count - 1)
            {
                selectedItemIndex = 0;
            }
            else
            {
                selectedItemIndex += 1;
            }

            ChangeItem();
        }
        else if (nav.x < -0.5f) //left
        {
            if (selectedItemIndex == 0)
            {
                selectedItemIndex = gameObjects.Count - 1;
            }
            else
            {
                selectedItemIndex -= 1;
            }

            ChangeItem();
        }
    }

    private void ChangeItem()
    {
        // The camera target comes from the model at the new index. The coroutine begins while the
        // panel is updated below in the same frame.
        Vector3 toPosition = gameObjects[selectedItemIndex].transform.position;

        StartCoroutine(MoveCameraForItemSelection(toPosition));

        var itemData = aircraftPartsData[selectedItemIndex];
        var inventoryItem = inventoryItems[selectedItemIndex];
        var isBody = itemData is AircraftBodyData;
        var isWings = itemData is AircraftWingsData;
        var isPrimWpn = itemData is AircraftWeaponData && (itemData as AircraftWeaponData).Slot == AircraftWeaponData.WeaponSlot.Primary;
        var isSecWpn = itemData is AircraftWeaponData && (itemData as AircraftWeaponData).Slot == AircraftWeaponData.WeaponSlot.Secondary;
        var isShield = itemData is AircraftShieldData;
        var isSpecial = itemData is SpecialActionData;

        FamilyLogo.sprite = itemData.Family.Logo;

        // Only the panel matching the part's type is shown. A part of none of these types leaves
        // every panel hidden and currentCost unchanged.
        BodyUpgradeSlot.gameObject.SetActive(isBody);
        WingsUpgradeSlot.gameObject.SetActive(isWings);
        PrimWpnUpgradeSlot.gameObject.SetActive(isPrimWpn);
        SecWpnUpgradeSlot.gameObject.SetActive(isSecWpn);
        ShieldUpgradeSlot.gameObject.SetActive(isShield);
        SpecialUpgradeSlot.gameObject.SetActive(isSpecial);

        if (isBody)
        {
            // Compares the current level with the next one, capped at MaxAircraftPartLevel; at the
            // cap both sides show the same level. Example: a part at level 2 is compared with
            // level 3.
            BodyUpgradeSlot.SetComparisonData(itemData as AircraftBodyData, inventoryItem.Level, itemData as AircraftBodyData, inventoryItem.Level < MaxAircraftPartLevel ? inventoryItem.Level + 1 : inventoryItem.Level);
            // The returned cost becomes currentCost, which SelectItem checks against the pilot's
            // score.
            currentCost = BodyUpgradeSlot.SetUpgradeCost(itemData, inventoryItem.Level);
        }
        else if (isWings)
        {
            WingsUpgradeSlot.SetComparisonData(itemData as AircraftWingsData, inventoryItem.Level, false, itemData as AircraftWingsData, inventoryItem.Level < MaxAircraftPartLevel ? inventoryItem.Level + 1 : inventoryItem.Level);
            currentCost = WingsUpgradeSlot.SetUpgradeCost(itemData, inventoryItem.Level);
        }
        else if (isPrimWpn)
        {
            PrimWpnUpgradeSlot.SetComparisonData(itemData as AircraftWeaponData, inventoryItem.Level, itemData as AircraftWeaponData, inventoryItem.Level < MaxAircraftPartLevel ? inventoryItem.Level + 1 : inventoryItem.Level);
            currentCost = PrimWpnUpgradeSlot.SetUpgradeCost(itemData, inventoryItem.Level);
        }
        else if (isSecWpn)
        {
            SecWpnUpgradeSlot.SetComparisonData(itemData as AircraftWeaponData, inventoryItem.Level, itemData as AircraftWeaponData, inventoryItem.Level < MaxAircraftPartLevel ? inventoryItem.Level + 1 : inventoryItem.Level);
            currentCost = SecWpnUpgradeSlot.SetUpgradeCost(itemData, inventoryItem.Level);
        }
        else if (isShield)
        {
            ShieldUpgradeSlot.SetComparisonData(itemData as AircraftShieldData, inventoryItem.Level, itemData as AircraftShieldData, inventoryItem.Level < MaxAircraftPartLevel ? inventoryItem.Level + 1 : inventoryItem.Level);
            currentCost = ShieldUpgradeSlot.SetUpgradeCost(itemData, inventoryItem.Level);
        }
        else if (isSpecial)
        {
            SpecialUpgradeSlot.SetComparisonData(itemData as SpecialActionData, inventoryItem.Level, itemData as SpecialActionData, inventoryItem.Level < MaxAircraftPartLevel ? inventoryItem.Level + 1 : inventoryItem.Level);
            currentCost = SpecialUpgradeSlot.SetUpgradeCost(itemData, inventoryItem.Level);
        }
    }

    /// <summary>
    /// Moves the camera linearly from its current position to the target model plus
    /// cameraPositionOffset over transitionTime seconds.
    /// </summary>
    IEnumerator MoveCameraForItemSelection(Vector3 toPosition)
    {
        float time = 0;
        Vector3 startPosition = mainCamera.transform.position;
        Vector3 endPosition = new Vector3(toPosition.x + cameraPositionOffset.x, toPosition.y + cameraPositionOffset.y, toPosition.z + cameraPositionOffset.z);

        StartTransitioning();

        // The do-while runs at least one frame. The last step can push time / transitionTime past
        // 1, which Vector3.Lerp clamps, so the camera ends exactly at endPosition. Example:
        // transitionTime 0.5 with 0.2 s frames gives t = 0.4, 0.8, then 1.2 clamped to 1, and the
        // loop stops.
        do
        {
            time += Time.deltaTime;
            mainCamera.transform.position = Vector3.Lerp(startPosition, endPosition, time / transitionTime);
            yield return null;
        }
        while (time <= transitionTime);

        // The camera only re-aims once the move ends, which is why selection changes are blocked
        // until EndTransitioning.
        mainCamera.transform.LookAt(gameObjects[selectedItemIndex].transform);
        EndTransitioning();
    }

    /// <summary>
    /// An override that skips setting isTransitioning leaves navigation and confirm active during
    /// the camera move.
    /// </summary>
    protected virtual void StartTransitioning()
    {
        isTransitioning = true;
    }

    protected virtual void EndTransitioning()
    {
        isTransitioning = false;
    }

    private void SelectItem(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (isTransitioning)
        {
            return;
        }

        // A zero cost, or a score below the cost, plays the cancel sound and leaves navigation as
        // it is.
        if (currentCost == 0 || GameCore.CurrentPilot.AdventureData.Score < currentCost)
        {
            AudioManager.Instance?.PlaySFX(AudioManager.Instance.CancelSFX);
            return;
        }

        // The Menu handlers are detached so navigate, confirm and close cannot act behind the
        // choice panel; UpgradeResponse reattaches them.
        PlayerInput.Menu.Move.performed -= NavigateItems;
        PlayerInput.Menu.Confirm.performed -= SelectItem;
        PlayerInput.Menu.Cancel.performed -= CloseScene;

        UIUtilityCanvas.Instance.ChoicePanel.Display(1.0f, ChoiceDictionary.UpgradePartRequest, ChoiceDictionary.OptionYes, ChoiceDictionary.OptionNo);
        UIUtilityCanvas.Instance.ChoicePanel.ResponseChosen += UpgradeResponse;

        Debug.Log("SelectItem");
    }

    private void UpgradeResponse(int response)
    {
        // Unsubscribed first so this handler runs once per prompt.
        UIUtilityCanvas.Instance.ChoicePanel.ResponseChosen -= UpgradeResponse;
        // Response 0 is treated as acceptance; any other value only restores navigation.
        if (response == 0)
        {
            Debug.Log("UpgradeResponse");
            CurrentPilot.AdventureData.Score -= currentCost; 
            playerInfo.Refresh();
            // The level is raised on the entry held in inventoryItems. ChangeItem then recomputes
            // the comparison and the next cost from the new level.
            inventoryItems[selectedItemIndex].Level += 1;
            ChangeItem();
            AudioManager.Instance?.PlaySFX(AudioManager.Instance.PlayerHealSFX);
        }

        PlayerInput.Menu.Move.performed += NavigateItems;
        PlayerInput.Menu.Confirm.performed += SelectItem;
        PlayerInput.Menu.Cancel.performed += CloseScene;
    }

    private void CloseScene(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        // Handlers are detached before the scene change, so further input no longer reaches this
        // object.
        PlayerInput.Menu.Move.performed -= NavigateItems;
        PlayerInput.Menu.Confirm.performed -= SelectItem;
        PlayerInput.Menu.Cancel.performed -= CloseScene;
        TransitionManager.Instance?.SetNewScene((int)GameCore.Scenes.AdventureMap);
    }

    private void BackToNavigation(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        // Removes itself from Cancel, then restores the three normal handlers; the parameterless
        // overload only does the restoring.
        PlayerInput.Menu.Cancel.performed -= BackToNavigation;
        BackToNavigation();
    }

    protected void BackToNavigation()
    {
        PlayerInput.Menu.Move.performed += NavigateItems;
        PlayerInput.Menu.Confirm.performed += SelectItem;
        PlayerInput.Menu.Cancel.performed += CloseScene;
    }
}

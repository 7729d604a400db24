/*
 * Runs the workshop screen. Here the pilot browses a fixed number of aircraft slots, builds or
 * edits a slot's parts, spends score to upgrade parts, marks a build as active or deletes it, and
 * goes back to the adventure map. It extends AircraftsNavigator, whose slot browsing calls into
 * the overrides here. Confirming a slot opens the equipment navigator, whose EquipmentChanged,
 * EquipmentSet and EquipmentUpgradeRequest events drive a live preview, a confirmed build and the
 * upgrade panel. Two AircraftData objects are kept side by side: the aircraft's own Data follows
 * the highlighted parts, and unmodifiedAircraftData holds the confirmed ones and is what
 * CloseAircraftDetails writes into the pilot's saved build. Dialogs are chained by handlers that
 * unsubscribe themselves first, so each panel close or choice advances exactly one step; on a
 * first visit a tutorial runs through such a chain before navigation is allowed.
 */
using static GameCore;
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Localization;

public class WorkshopHandler : AircraftsNavigator
{
    /// <summary>
    /// Shown in place of an empty slot once a transition ends, and hidden while transitioning and
    /// when a family is picked for a new build.
    /// </summary>
    [SerializeField] private RectTransform aircraftPlaceholder;
    /// <summary>
    /// Family picker for an empty slot; FamilySelected and the cancel handler both hide and disable
    /// it.
    /// </summary>
    [SerializeField] private MenuNavigator familyMenu;
    [SerializeField] private UIAdventurePlayerInfo playerInfo;
    [SerializeField] private UIAircraftEquipNavigator slotsNavigator;
    [SerializeField] private WorkshopItemMenuNavigator itemMenuNavigator;
    [SerializeField] private UIUpgradePanel upgradePanel;
    /// <summary>
    /// Visible only while the shown slot index equals the pilot's SelectedAircraft and no
    /// transition or simulation is running.
    /// </summary>
    [SerializeField] private GameObject activeIcon;
    /// <summary>
    /// Message sets for the tutorial steps, in order: set 1 before the help choice, set 2 after a
    /// Yes, set 3 while the slot editor is shown read-only, set 4 after it is hidden.
    /// </summary>
    [SerializeField] private LocalizedString[] eventHelpMsgs_1;
    [SerializeField] private LocalizedString[] eventHelpMsgs_2;
    [SerializeField] private LocalizedString[] eventHelpMsgs_3;
    [SerializeField] private LocalizedString[] eventHelpMsgs_4;

    /// <summary>
    /// Aircraft object of the slot being edited; its Data is the preview that EquipmentChanged
    /// alters as parts are highlighted.
    /// </summary>
    private Aircraft currentAircraft;
    /// <summary>
    /// Made by Duplicate when editing starts. EquipmentSet writes confirmed parts into it, the
    /// stats viewer compares the preview against it, and CloseAircraftDetails saves from it.
    /// </summary>
    private AircraftData unmodifiedAircraftData;

    // Upgrade request
    AircraftPartMenuItem upgradingItem;
    /// <summary>
    /// Set by EquipmentUpgradeRequest and read by UpgradePartResponse, because the panel's response
    /// callback carries only the chosen index.
    /// </summary>
    EquipmentSlot upgradingSlot;

    protected override void Awake()
    {
        base.Awake();
        backToMenuActionString = "Act_ExitWorkshop";
    }

    protected override void Start()
    {
        base.Start();

        // The tutorial runs only while the pilot lacks the workshop help key. Without it,
        // navigation stays off until the chain ends or the player answers No.
        if (!GameCore.CurrentPilot.CheckKey(GameCore.PilotEventKeyHelpWorkshop))
            StartCoroutine(WorkshopHelp());
        else
            AllowNavigation(true, true);
    }

    protected System.Collections.IEnumerator WorkshopHelp()
    {
        // Waits 1.5 seconds of scaled game time before the first message.
        yield return new WaitForSeconds(1.5f);

        // Display 1st help message
        UIUtilityCanvas.Instance.MessagePanel.Display(GameCore.SorakuAvatar.Icon, "Soraku", eventHelpMsgs_1);
        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed += EventHelpMessage1PanelClosed;
    }

    private void EventHelpMessage1PanelClosed()
    {
        // Removed before moving on so that later closings of the same message panel do not
        // re-enter this step.
        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed -= EventHelpMessage1PanelClosed;
        Help();
    }

    #region Help
    
    /// <summary>
    /// Asks whether the player wants help, with navigation turned off so that slot browsing cannot
    /// run under the choice panel.
    /// </summary>
    private void Help()
    {
        // Display choice
        AllowNavigation(false, true);
		UIUtilityCanvas.Instance.ChoicePanel.Display(1, GameCore.ChoiceDictionary.WorkshopHelpRequest, 
				new LocalizedString[]{ GameCore.ChoiceDictionary.OptionYes, GameCore.ChoiceDictionary.OptionNo });
		UIUtilityCanvas.Instance.ChoicePanel.ResponseChosen += HelpResponseChosen;
	}

	private void HelpResponseChosen(int response)
	{
        UIUtilityCanvas.Instance.ChoicePanel.ResponseChosen -= HelpResponseChosen;

        // Store key
        if (!GameCore.CurrentPilot.CheckKey(GameCore.PilotEventKeyHelpWorkshop))
        {
            GameCore.CurrentPilot.EventKeys[GameCore.PilotEventKeyHelpWorkshop] = true;
            PilotDataList.Update(GameCore.CurrentPilot);
        }

        // 0 - Yes, 1 - No
        if (response == 0)
            Help_Workshop();
        else
            AllowNavigation(true, true);
	}

    /// <summary>
    /// Yes path: Help_Workshop, Help_Edit, Help_Final and Help_End each run when the previous
    /// message panel closes.
    /// </summary>
    private void Help_Workshop()
    {
		UIUtilityCanvas.Instance.MessagePanel.Display(GameCore.SorakuAvatar.Icon, "Soraku", eventHelpMsgs_2);
		UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed += Help_Edit;
    }

    private void Help_Edit()
    {
        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed -= Help_Edit;
        // Makes the editor's selectables non-interactable so the tutorial view cannot change
        // equipment; Help_Final makes them interactable again.
        foreach(UnityEngine.UI.Selectable s in slotsNavigator.GetComponentsInChildren<UnityEngine.UI.Selectable>())
            s.interactable = false;
        // Read-only mode: the editor is filled and prompts are shown, but neither the equipment
        // events nor Cancel are subscribed, so only closing the message advances.
        EditAircraft(false);

		UIUtilityCanvas.Instance.MessagePanel.Display(GameCore.SorakuAvatar.Icon, "Soraku", eventHelpMsgs_3);
		UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed += Help_Final;
    }

    private void Help_Final()
    {
        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed -= Help_Final;
        // Removes the prompts that EditAircraft added for the read-only view.
        UIUtilityCanvas.Instance.PromptPanel.Clear();
        slotsNavigator.enabled = false;
        slotsNavigator.gameObject.SetActive(false);
        foreach (UnityEngine.UI.Selectable s in slotsNavigator.GetComponentsInChildren<UnityEngine.UI.Selectable>())
            s.interactable = true;

        UIUtilityCanvas.Instance.MessagePanel.Display(GameCore.SorakuAvatar.Icon, "Soraku", eventHelpMsgs_4);
        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed += Help_End;
    }

    private void Help_End()
    {
        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed -= Help_End;
        AllowNavigation(true, true);
    }
    #endregion

    /// <summary>
    /// With allow true, the Delete and SetActive actions are subscribed and their prompts added;
    /// with false, the handlers are only removed. Each true call adds another subscription, so true
    /// and false calls have to alternate or a handler would run more than once per press.
    /// </summary>
    protected override void AllowNavigation(bool allow, bool affectMenuInput)
    {
        base.AllowNavigation(allow, affectMenuInput);

        if (allow)
        {
            GameCore.PlayerInput.Menu.Delete.performed += DeleteAircraft;
            GameCore.PlayerInput.Menu.SetActive.performed += SetActive;

            UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Delete,
				UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_DeleteAircraft"), 
                Restrictions.None);
			UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.SetActive,
				UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_SetActive"), 
                Restrictions.None);
        }
        else
        {
            GameCore.PlayerInput.Menu.Delete.performed -= DeleteAircraft;
            GameCore.PlayerInput.Menu.SetActive.performed -= SetActive;
        }
    }

    protected override Scenes ParentScene => Scenes.AdventureMap;

    /// <summary>
    /// Builds one new AircraftData per entry in the pilot's aircraft list, null entries included.
    /// Each is filled by GetWorkshopAircraft from its own index, so array positions match slot
    /// indices.
    /// </summary>
    protected override AircraftData[] GetAircraftsData()
    {
        AircraftData[] d = new AircraftData[GameCore.CurrentPilot.AdventureData.Aircrafts.Count];
        for (int i = 0; i < d.Length; i++)
        {
            AircraftData data = ScriptableObject.CreateInstance<AircraftData>();
            data.GetWorkshopAircraft(i);
            d[i] = data;
        }
        return d;
    }

    /// <summary>
    /// Hides the placeholder and the active marker during the slide between slots; EndTransitioning
    /// decides which of them to show again.
    /// </summary>
    protected override void StartTransitioning()
    {
        base.StartTransitioning();
        aircraftPlaceholder.gameObject.SetActive(false);
        activeIcon.gameObject.SetActive(false);
    }

    protected override void EndTransitioning()
    {
        base.EndTransitioning();

        // For an empty slot, the placeholder is shown and the stat panels hidden. Otherwise the
        // panels are shown and the active icon follows whether this index is the pilot's
        // SelectedAircraft.
        if (GetAircraftData(selectedAircraftIndex) == null)
        {
            aircraftPlaceholder.gameObject.SetActive(true);
            statsViewer.HideAllPanels();
        }
        else
        {
            statsViewer.ShowAllPanels();
            activeIcon.gameObject.SetActive(GameCore.CurrentPilot.AdventureData.SelectedAircraft == selectedAircraftIndex);
        }
    }

    /// <summary>
    /// The active icon is hidden while a simulation plays and restored by StopSimulation using the
    /// same index test.
    /// </summary>
    protected override void StartSimulation()
    {
        base.StartSimulation();
        activeIcon.gameObject.SetActive(false);
    }

    protected override void StopSimulation()
    {
        base.StopSimulation();
        activeIcon.gameObject.SetActive(GameCore.CurrentPilot.AdventureData.SelectedAircraft == selectedAircraftIndex);
    }

    protected override void EmptyAircraftSelected()
    {
        // Looks up the pilot's starting family by ID. If several entries share that ID the last
        // one wins; if none matches, sf stays null.
        ShipFamily sf = null;

        foreach (var family in GameCore.AircraftFamilyDB.List)
        {
            if (family.ID == GameCore.CurrentPilot.AdventureData.StartingFamily)
            {
                sf = family;
            }
        }

        aircraftPlaceholder.gameObject.SetActive(false);
        familyMenu.enabled = false;
        familyMenu.gameObject.SetActive(false);
        statsViewer.ShowAllPanels();

        // Same setup as FamilySelected, except that the family comes from the pilot's starting
        // family instead of the family menu.
        currentAircraft = GetAircraft(selectedAircraftIndex);
        currentAircraft.Data.Family = sf;
        // The snapshot is taken after the family is set, so both the preview and the confirmed
        // copy carry it.
        unmodifiedAircraftData = currentAircraft.Data.Duplicate();

        // These handlers stay until CloseAircraftDetails or EquipmentUpgradeRequest removes them.
        slotsNavigator.EquipmentChanged += EquipmentChanged;
        slotsNavigator.EquipmentSet += EquipmentSet;
        slotsNavigator.EquipmentUpgradeRequest += EquipmentUpgradeRequest;
        slotsNavigator.FillNew(currentAircraft);

        slotsNavigator.gameObject.SetActive(true);
        slotsNavigator.enabled = true;
        // Cancel closes the editor and commits the confirmed build.
        GameCore.PlayerInput.Menu.Cancel.performed += CloseAircraftDetails;
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Cancel,
            UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Cancel"), Restrictions.None);
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Confirm,
            UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Select"), Restrictions.None);
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Info,
            UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Upgrade"), Restrictions.None);
    }

    protected override void ConfirmAircraft()
    {
        EditAircraft();
    }

    /// <summary>
    /// Opens the editor on an existing build and snapshots its data as the confirmed copy.
    /// allowCommands false is the tutorial's read-only mode: prompts are added, but no equipment
    /// events and no Cancel handler are wired.
    /// </summary>
    protected void EditAircraft(bool allowCommands = true)
    {
        currentAircraft = GetAircraft(selectedAircraftIndex);
        unmodifiedAircraftData = currentAircraft.Data.Duplicate();

        slotsNavigator.Fill(currentAircraft, allowCommands);
        slotsNavigator.gameObject.SetActive(true);
        slotsNavigator.enabled = true;
        if (allowCommands)
        {
            slotsNavigator.EquipmentChanged += EquipmentChanged;
            slotsNavigator.EquipmentSet += EquipmentSet;
            slotsNavigator.EquipmentUpgradeRequest += EquipmentUpgradeRequest;
            GameCore.PlayerInput.Menu.Cancel.performed += CloseAircraftDetails;
        }

		UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Move,
			UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_ChangeSlot"), Restrictions.Vertical);
		UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Move,
			UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_ChangeEquip"), Restrictions.Horizontal);
		UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Cancel,
			UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Cancel"), Restrictions.None);
		UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Confirm,
			UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Confirm"), Restrictions.None);
		UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Info,
			UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Upgrade"), Restrictions.None);
	}

    /// <summary>
    /// Input-action wrapper so the same logic can also be called without a callback context.
    /// </summary>
    private void SetActive(InputAction.CallbackContext obj) => SetActive();
    protected void SetActive()
    {
        // An empty slot cannot be made the active aircraft.
        if (GetAircraftData(selectedAircraftIndex) == null)
            return;

        // The active choice is stored on CurrentPilot's adventure data.
        GameCore.CurrentPilot.AdventureData.SelectedAircraft = selectedAircraftIndex;
        activeIcon.gameObject.SetActive(true);
        AudioManager.Instance.PlaySFX(AudioManager.Instance.ConfirmSFX, 1);
    }

    private void DeleteAircraft(InputAction.CallbackContext obj)
    {
        // Check if aircraft exists
        if (GetAircraftData(selectedAircraftIndex) == null)
            return;

        // Navigation is off while a dialog is open, and menu input is left as it is.
        // BackToNavigation, run after either response, restores browsing.
        AllowNavigation(false, false);

        // The active aircraft cannot be deleted, so an OK-only panel is shown instead of the
        // Yes/No request.
        if (GameCore.CurrentPilot.AdventureData.SelectedAircraft == selectedAircraftIndex)
            CannotDeleteAircraft();
        else
            RequestDeleteAircraft();
    }

    protected void CannotDeleteAircraft()
    {
        UIUtilityCanvas.Instance.ChoicePanel.Display(1, GameCore.ChoiceDictionary.DeleteAircraftDenied,
            new LocalizedString[] { GameCore.ChoiceDictionary.OptionOk });
        UIUtilityCanvas.Instance.ChoicePanel.ResponseChosen += DeleteAircraftDeniedResponse;
    }
    protected void RequestDeleteAircraft()
    {
        UIUtilityCanvas.Instance.ChoicePanel.Display(1, GameCore.ChoiceDictionary.DeleteAircraftRequest,
            new LocalizedString[]{ GameCore.ChoiceDictionary.OptionYes, GameCore.ChoiceDictionary.OptionNo });
        UIUtilityCanvas.Instance.ChoicePanel.ResponseChosen += DeleteAircraftResponse;
    }

    private void DeleteAircraftResponse(int response)
    {
        UIUtilityCanvas.Instance.ChoicePanel.ResponseChosen -= DeleteAircraftResponse;

        if (response == 0)
        {
            // Update data
            GameCore.CurrentPilot.AdventureData.Aircrafts.RemoveAt(selectedAircraftIndex);
            // RemoveAt followed by Add(null) keeps the list length, shifts later builds down one
            // and appends an empty slot. Example: [A,B,C,D] with index 1 removed gives
            // [A,C,D,null].
            GameCore.CurrentPilot.AdventureData.Aircrafts.Add(null);
            // Keeps SelectedAircraft on the same build after the shift: in the example, a
            // selection of 3 (D) becomes 2. Equality cannot occur here, since DeleteAircraft sends
            // the active slot to the denial panel.
            if (GameCore.CurrentPilot.AdventureData.SelectedAircraft > selectedAircraftIndex)
                GameCore.CurrentPilot.AdventureData.SelectedAircraft--;
            PilotDataList.Update(GameCore.CurrentPilot);

            // Reloads the slot aircraft from the updated pilot data before browsing resumes.
            RefreshAircrafts();
            BackToNavigation();
        }
        else
        {
            BackToNavigation();
        }
    }

    private void DeleteAircraftDeniedResponse(int response)
    {
        UIUtilityCanvas.Instance.ChoicePanel.ResponseChosen -= DeleteAircraftDeniedResponse;
        BackToNavigation();
    }

    public void FamilySelected(ShipFamily family)
    {
        // Removes the cancel handler that would close the family menu, since choosing a family
        // closes it here.
        GameCore.PlayerInput.Menu.Cancel.performed -= BackToNavigation;
        aircraftPlaceholder.gameObject.SetActive(false);
        familyMenu.enabled = false;
        familyMenu.gameObject.SetActive(false);
        statsViewer.ShowAllPanels();

        currentAircraft = GetAircraft(selectedAircraftIndex);
        // The chosen family is set on the preview before the snapshot, so both copies carry it.
        currentAircraft.Data.Family = family;
        unmodifiedAircraftData = currentAircraft.Data.Duplicate();

        slotsNavigator.EquipmentChanged += EquipmentChanged;
        slotsNavigator.EquipmentSet += EquipmentSet;
        slotsNavigator.EquipmentUpgradeRequest += EquipmentUpgradeRequest;
        slotsNavigator.FillNew(currentAircraft);

        slotsNavigator.gameObject.SetActive(true);
        slotsNavigator.enabled = true;
        GameCore.PlayerInput.Menu.Cancel.performed += CloseAircraftDetails;
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Cancel,
            UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Cancel"), Restrictions.None);
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Confirm,
            UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Select"), Restrictions.None);
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Info,
            UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Upgrade"), Restrictions.None);
    }

    /// <summary>
    /// Cancel while the family menu is open hides the menu and returns to slot browsing without
    /// creating a build.
    /// </summary>
    private void BackToNavigation(InputAction.CallbackContext obj)
    {
        GameCore.PlayerInput.Menu.Cancel.performed -= BackToNavigation;
        familyMenu.enabled = false;
        familyMenu.gameObject.SetActive(false);
        BackToNavigation();
    }
    public void CloseOptions() => BackToNavigation();

    public void EquipmentSlotSelected(EquipmentSlot slot)
    {
    }

    private void CloseAircraftDetails(InputAction.CallbackContext obj)
    {
        // The cancel binding, the prompts and every editor handler are removed before deciding
        // whether to save.
        GameCore.PlayerInput.Menu.Cancel.performed -= CloseAircraftDetails;
        UIUtilityCanvas.Instance.PromptPanel.Clear();

        slotsNavigator.enabled = false;
        slotsNavigator.gameObject.SetActive(false);

        slotsNavigator.EquipmentChanged -= EquipmentChanged;
        slotsNavigator.EquipmentSet -= EquipmentSet;
        slotsNavigator.EquipmentUpgradeRequest -= EquipmentUpgradeRequest;

        // A build still lacking its body, wings or primary weapon can't be saved: the slot is left
        // empty, as a deleted aircraft leaves it.
        if (unmodifiedAircraftData.Body == null || unmodifiedAircraftData.Wings == null || unmodifiedAircraftData.PrimaryWeapon == null)
        {
            RefreshAircrafts();
            BackToNavigation();
            return;
        }

        // Convert null weapons
        AircraftBuildData ABdata = GameCore.CurrentPilot.AdventureData.Aircrafts[selectedAircraftIndex] ??= new AircraftBuildData();
        // For weapon-swap families, a secondary that equals the primary by ID is dropped at level
        // 0. Example: primary and secondary both with ID X saves SecWpnID as an empty string.
        if (unmodifiedAircraftData.Family.AllowWeaponSwap)
            if (unmodifiedAircraftData.PrimaryWeapon.ID == unmodifiedAircraftData.SecondaryWeapon?.ID)
            {
                unmodifiedAircraftData.SecondaryWeapon = null;
                unmodifiedAircraftData.SecondaryWeaponLevel = 0;
            }
        ABdata.BodyID = unmodifiedAircraftData.Body.ID;
        ABdata.WingsID = unmodifiedAircraftData.Wings.ID;
        ABdata.PrimWpnID = unmodifiedAircraftData.PrimaryWeapon.ID;
        // Absent optional parts are saved as empty strings; body, wings and primary are known to
        // be non-null past the check above.
        ABdata.SecWpnID = unmodifiedAircraftData.SecondaryWeapon?.ID ?? "";
        ABdata.ShieldID = unmodifiedAircraftData.Shield?.ID ?? "";
        ABdata.SpecialActionID = unmodifiedAircraftData.SpecialAction?.ID ?? "";
        // The committed build is read back as the scene loads it, so it carries the levels raised by
        // upgrades made in the editor.
        unmodifiedAircraftData.GetWorkshopAircraft(selectedAircraftIndex);
        // Revert to pre-edit state
        currentAircraft.Data.Body = unmodifiedAircraftData.Body;
        currentAircraft.Data.Wings = unmodifiedAircraftData.Wings;
        currentAircraft.Data.PrimaryWeapon = unmodifiedAircraftData.PrimaryWeapon;
        currentAircraft.Data.SecondaryWeapon = unmodifiedAircraftData.SecondaryWeapon;
        currentAircraft.Data.Shield = unmodifiedAircraftData.Shield;
        currentAircraft.Data.SpecialAction = unmodifiedAircraftData.SpecialAction;
        currentAircraft.Data.BodyLevel = unmodifiedAircraftData.BodyLevel;
        currentAircraft.Data.WingsLevel = unmodifiedAircraftData.WingsLevel;
        currentAircraft.Data.PrimaryWeaponLevel = unmodifiedAircraftData.PrimaryWeaponLevel;
        currentAircraft.Data.SecondaryWeaponLevel = unmodifiedAircraftData.SecondaryWeaponLevel;
        currentAircraft.Data.ShieldLevel = unmodifiedAircraftData.ShieldLevel;
        currentAircraft.Data.SpecialActionLevel = unmodifiedAircraftData.SpecialActionLevel;
        // A slot that had no data yet gets the confirmed build registered as its data.
        if (GetAircraftData(selectedAircraftIndex) == null)
            SetAircraftData(selectedAircraftIndex, unmodifiedAircraftData);

        // The preview is rebuilt from the confirmed parts, listeners get the slot's data, and
        // browsing resumes.
        RebuildAircraft(currentAircraft);
        CallAircraftChanged(GetAircraftData(selectedAircraftIndex));
        BackToNavigation();
    }

    /// <summary>
    /// Runs as parts are highlighted and changes only the preview. Body, wings and primary weapon
    /// dereference part directly, so those slots must deliver a part; the other slots accept null,
    /// which clears the part and sets its level to 0.
    /// </summary>
    private void EquipmentChanged(EquipmentSlot slot, AircraftPartMenuItem part)
    {
        AircraftData ad = currentAircraft.Data;

        // Set part on aircraft preview
        if(slot.EquipSlot == GameCore.EquipmentSlot.Body)
        {
            ad.Body = part.ItemData as AircraftBodyData;
            ad.BodyLevel = part.ItemLevel;
        }
        else if (slot.EquipSlot == GameCore.EquipmentSlot.Wings)
        {
            ad.Wings = part.ItemData as AircraftWingsData;
            ad.WingsLevel = part.ItemLevel;
        }
        else if (slot.EquipSlot == GameCore.EquipmentSlot.PrimaryWeapon)
        {
            ad.PrimaryWeapon = part.ItemData as AircraftWeaponData;
            ad.PrimaryWeaponLevel = part.ItemLevel;
            // In weapon-swap families the navigator refreshes the other weapon slot against the
            // new choice; the secondary branch below mirrors this.
            if(ad.Family.AllowWeaponSwap)
                slotsNavigator.RefreshSecondaryWeapon(ad);
        }
        else if (slot.EquipSlot == GameCore.EquipmentSlot.SecondaryWeapon)
        {
            ad.SecondaryWeapon = part?.ItemData as AircraftWeaponData;
            ad.SecondaryWeaponLevel = part?.ItemLevel ?? 0;
            if (ad.Family.AllowWeaponSwap)
                slotsNavigator.RefreshPrimaryWeapon(ad);
        }
        else if (slot.EquipSlot == GameCore.EquipmentSlot.Shield)
        {
            ad.Shield = part?.ItemData as AircraftShieldData;
            ad.ShieldLevel = part?.ItemLevel ?? 0;
        }
        else if (slot.EquipSlot == GameCore.EquipmentSlot.SpecialAction)
        {
            ad.SpecialAction = part?.ItemData as SpecialActionData;
            ad.SpecialActionLevel = part?.ItemLevel ?? 0;
        }

        // Re-build Aircraft preview
        RebuildAircraft(currentAircraft);
    }

    /// <summary>
    /// After an upgrade, adds one level to the matching part in every loaded build, skips empty
    /// slots, and rebuilds each aircraft. Matching is by part ID only, so every build using that
    /// part rises by one, in step with the single inventory entry raised in UpgradePartResponse.
    /// </summary>
    private void EquipmentChangedForAll(EquipmentSlot slot, AircraftPartMenuItem part)
    {
        for(int i=0; i<aircraftsData.Length; i++)
        {
            AircraftData ad = aircraftsData[i];
            if (ad == null)
                continue;
            Aircraft aircraft = aircrafts[i].GetComponent<Aircraft>();

            // Set part on aircraft preview
            if (slot.EquipSlot == GameCore.EquipmentSlot.Body)
            {
                if(ad.Body.ID == part.ItemData.ID)
                    ad.BodyLevel++;
            }
            else if (slot.EquipSlot == GameCore.EquipmentSlot.Wings)
            {
                if (ad.Wings.ID == part.ItemData.ID)
                    ad.WingsLevel++;
            }
            else if (slot.EquipSlot == GameCore.EquipmentSlot.PrimaryWeapon)
            {
                if (ad.PrimaryWeapon.ID == part.ItemData.ID)
                    ad.PrimaryWeaponLevel++;
            }
            else if (slot.EquipSlot == GameCore.EquipmentSlot.SecondaryWeapon)
            {
                if (ad.SecondaryWeapon?.ID == part.ItemData.ID)
                    ad.SecondaryWeaponLevel++;
            }
            else if (slot.EquipSlot == GameCore.EquipmentSlot.Shield)
            {
                if (ad.Shield?.ID == part.ItemData.ID)
                    ad.ShieldLevel++;
            }
            else if (slot.EquipSlot == GameCore.EquipmentSlot.SpecialAction)
            {
                if (ad.SpecialAction?.ID == part.ItemData.ID)
                    ad.SpecialActionLevel++;
            }
            // The updated data is assigned to the Aircraft component before the rebuild so that
            // the new level takes effect.
            aircraft.Data = ad;
            RebuildAircraft(aircraft);
        }
    }

    /// <summary>
    /// Runs when a part is confirmed and writes it into the confirmed copy, with the same null
    /// rules as EquipmentChanged; the stats then compare the confirmed copy with the preview.
    /// </summary>
    private void EquipmentSet(EquipmentSlot slot, AircraftPartMenuItem part)
    {
        AircraftData ad = unmodifiedAircraftData;

        // Set part on aircraft
        if (slot.EquipSlot == GameCore.EquipmentSlot.Body)
        {
            ad.Body = part.ItemData as AircraftBodyData;
            ad.BodyLevel = part.ItemLevel;
        }
        else if (slot.EquipSlot == GameCore.EquipmentSlot.Wings)
        {
            ad.Wings = part.ItemData as AircraftWingsData;
            ad.WingsLevel = part.ItemLevel;
        }
        else if (slot.EquipSlot == GameCore.EquipmentSlot.PrimaryWeapon)
        {
            ad.PrimaryWeapon = part.ItemData as AircraftWeaponData;
            ad.PrimaryWeaponLevel = part.ItemLevel;
        }
        else if (slot.EquipSlot == GameCore.EquipmentSlot.SecondaryWeapon)
        {
            ad.SecondaryWeapon = part?.ItemData as AircraftWeaponData;
            ad.SecondaryWeaponLevel = part?.ItemLevel ?? 0;
        }
        else if (slot.EquipSlot == GameCore.EquipmentSlot.Shield)
        {
            ad.Shield = part?.ItemData as AircraftShieldData;
            ad.ShieldLevel = part?.ItemLevel ?? 0;
        }
        else if (slot.EquipSlot == GameCore.EquipmentSlot.SpecialAction)
        {
            ad.SpecialAction = part?.ItemData as SpecialActionData;
            ad.SpecialActionLevel = part?.ItemLevel ?? 0;
        }

        // Update stats
        statsViewer.UpdateValues(unmodifiedAircraftData, currentAircraft.Data);
    }

    /// <summary>
    /// Stores the request, hides the editor, and removes its handlers, the Cancel binding and the
    /// prompts, so only the upgrade panel takes input until UpgradePartResponse runs.
    /// </summary>
    private void EquipmentUpgradeRequest(EquipmentSlot slot, AircraftPartMenuItem part)
    {
        upgradingItem = part;
        upgradingSlot = slot;

        slotsNavigator.enabled = false;
        slotsNavigator.gameObject.SetActive(false);

        slotsNavigator.EquipmentChanged -= EquipmentChanged;
        slotsNavigator.EquipmentSet -= EquipmentSet;
        slotsNavigator.EquipmentUpgradeRequest -= EquipmentUpgradeRequest;
        GameCore.PlayerInput.Menu.Cancel.performed -= CloseAircraftDetails;
        UIUtilityCanvas.Instance.PromptPanel.Clear();

        // Upgrade panel
        upgradePanel.FillData(part.ItemData, part.ItemLevel);
        // The panel shows the part's data at its current level before asking for confirmation.
        upgradePanel.Display(1, GameCore.ChoiceDictionary.UpgradePartRequest, 
            new LocalizedString[]{ GameCore.ChoiceDictionary.OptionYes, GameCore.ChoiceDictionary.OptionNo });
        upgradePanel.ResponseChosen += UpgradePartResponse;
    }

    private void UpgradePartResponse(int response)
    {
        upgradePanel.ResponseChosen -= UpgradePartResponse;

        // 0 - Yes, 1 - No
        if (response == 0)
        {
            // Decrease cost
            GameCore.CurrentPilot.AdventureData.Score -= upgradingItem.ItemData.Family.GetLevelUpCostAtLevel(upgradingItem.ItemLevel);

            // Upgrade part level
            GameCore.CurrentPilot.AdventureData.InventoryItems.Find(x => x.AircraftPartID == upgradingItem.ItemData.ID).Level++;
            // The cost above was read at the old level, before either increment: a part at level 2
            // is charged GetLevelUpCostAtLevel(2) and ends at 3. The inventory entry changed is
            // the first one whose part ID matches.
            upgradingItem.ItemLevel++;
            
            // Update value
            playerInfo.Refresh();

            // Upgrade level in other saved Aircrafts
            EquipmentChangedForAll(upgradingSlot, upgradingItem);

            // Refresh current aircraft menu
            slotsNavigator.Fill(currentAircraft, true);

            // Audio feedback
            AudioManager.Instance?.PlaySFX(AudioManager.Instance.PlayerHealSFX, 1);

            // Save
            PilotDataList.Update(GameCore.CurrentPilot);
        }
        // Back to menus
        slotsNavigator.EquipmentChanged += EquipmentChanged;
        slotsNavigator.EquipmentSet += EquipmentSet;
        slotsNavigator.EquipmentUpgradeRequest += EquipmentUpgradeRequest;
        // Whatever the answer, the editor is rewired and refilled so that its lists show the
        // current levels.
        slotsNavigator.Fill(currentAircraft, true);
        slotsNavigator.gameObject.SetActive(true);
        slotsNavigator.enabled = true;
        // Re-bound because EquipmentUpgradeRequest removed this handler.
        GameCore.PlayerInput.Menu.Cancel.performed += CloseAircraftDetails;
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Cancel,
            UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Cancel"), Restrictions.None);
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Confirm,
            UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Select"), Restrictions.None);
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Info,
            UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Upgrade"), Restrictions.None);
    }

    /// <summary>
    /// Recreates the aircraft from its Data. Assigning InputHandlerInstance to itself runs the
    /// property setter again on the rebuilt aircraft. The stats then compare the confirmed copy
    /// with this aircraft's data.
    /// </summary>
    private void RebuildAircraft(Aircraft aircraft)
    {
        aircraft.CreateAircraft();
        aircraft.InputHandlerInstance = aircraft.InputHandlerInstance;
        statsViewer.UpdateValues(unmodifiedAircraftData, aircraft.Data);
    }

    /// <summary>
    /// Closes the item menu and returns control to the slot editor, with Cancel bound again to
    /// CloseAircraftDetails and the Cancel and Select prompts restored.
    /// </summary>
    private void ReturnToEditMenu(InputAction.CallbackContext obj)
    {
        GameCore.PlayerInput.Menu.Cancel.performed -= ReturnToEditMenu;

        itemMenuNavigator.enabled = false;
        itemMenuNavigator.gameObject.SetActive(false);
        UIUtilityCanvas.Instance.PromptPanel.Clear();

        slotsNavigator.enabled = true;
        GameCore.PlayerInput.Menu.Cancel.performed += CloseAircraftDetails;
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Cancel,
            UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Cancel"), Restrictions.None);
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Confirm,
            UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Select"), Restrictions.None);
    }
}

using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

/// <summary>
/// Panel for creating a pilot in three focus states (name, avatar grid, buttons), with the Cancel
/// action rebound at each step so it goes back one step.
/// </summary>
public class PilotCreator : UIPanel
{
    #region Fields
    [SerializeField] private TMP_InputField nameInput;
    [SerializeField] private GameObject content;
    [SerializeField] private UIAvatarItem uiAvatar;
    [SerializeField] private MenuNavigator avatarAreaNavigator;
    [SerializeField] private MenuNavigator buttonAreaNavigator;
    [SerializeField] private ScrollViewContentAutoScroll contentScroll;

    public delegate void PilotDataEvent(PilotData pilotData);
    public event PilotDataEvent PilotDataConfirmed;
    public event Action PlayerCanceled;

    /// <summary>
    /// Set when an avatar is confirmed so a second click cannot save the same pilot twice, and
    /// cleared again if the save is rejected or the panel is left.
    /// </summary>
    private bool creatingPilot = false;
    #endregion

    private void OnEnable()
    {
        //Reset controls
        nameInput.text = string.Empty;

        //Initialize with avatar selections
        StartCoroutine(Initialize());

        //Populate list with avatar items
        DestroyElementsInContent();
        // A fresh avatar item is built on every enable, after the old ones are destroyed, so
        // handlers are never subscribed twice.
        foreach (var avatar in GameCore.AvatarListDB.Avatars)
        {
            var newAvatar = Instantiate(uiAvatar.gameObject, content.transform).GetComponent<UIAvatarItem>();
            newAvatar.Initialize(avatar);
            newAvatar.Clicked += ConfirmAvatar;
        }

        // Runs after the items are instantiated so the scroll view picks up the new children.
        contentScroll.LoadItems();
    }

    private IEnumerator Initialize()
    {
        // Selecting the field before it is enabled would have no effect, so this waits one frame
        // at a time until it is.
        while (!nameInput.enabled) ////Wait for nameInput initialization
        {
            yield return null;
        }

        // Selecting before the end of the frame can lose the focus again, so the select waits for
        // it.
        yield return new WaitForEndOfFrame(); //Wait for name input to lock

        //Focus on selecting name when panel inits
        FocusNameInput();
    }

    private void FocusNameInput()
    {
        // Both navigators are switched off so directional input edits the name and does not move
        // the selection.
        avatarAreaNavigator.enabled = false;
        buttonAreaNavigator.enabled = false;

        nameInput.interactable = true;
        nameInput.Select();

        // Confirm and Cancel are bound only while the name has focus, and each exit path unbinds
        // both.
        GameCore.PlayerInput.Menu.Confirm.performed += ConfirmName;
        GameCore.PlayerInput.Menu.Cancel.performed += CloseCreator;

        //Set UI Prompts
        UIUtilityCanvas.Instance.PromptPanel.Clear();
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Cancel, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_BackToMenu"), GameCore.Restrictions.None);
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Confirm, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_ConfirmName"), GameCore.Restrictions.None);
    }

    private void ConfirmName(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        // A blank or whitespace-only name is refused, and the field is reactivated so typing can
        // continue.
        if (string.IsNullOrWhiteSpace(nameInput.text))
        {
            AudioManager.Instance?.PlaySFX(AudioManager.Instance.CancelSFX);
            nameInput.ActivateInputField();
        }
        else
        {
            // Name handlers are removed before moving on, otherwise Confirm and Cancel would still
            // fire in the avatar step.
            GameCore.PlayerInput.Menu.Confirm.performed -= ConfirmName;
            GameCore.PlayerInput.Menu.Cancel.performed -= CloseCreator;
            AudioManager.Instance?.PlaySFX(AudioManager.Instance.ConfirmSFX);

            FocusAvatars();
        }
    }

    private void FocusAvatars()
    {
        nameInput.interactable = false;

        avatarAreaNavigator.enabled = true;
        buttonAreaNavigator.enabled = false;

        SelectCurrentOrFirstAvatar();

        // In the avatar step Cancel returns to name entry instead of closing the creator.
        GameCore.PlayerInput.Menu.Cancel.performed += BackToName;

        //Set UI Prompts
        UIUtilityCanvas.Instance.PromptPanel.Clear();
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Cancel, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_EditName"), GameCore.Restrictions.None);
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Confirm, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_ConfirmAvatar"), GameCore.Restrictions.None);
    }

    private void ConfirmAvatar()
    {
        // Clicks that arrive after the first one are ignored until SavePilot resets the flag or
        // the panel is left.
        if (!creatingPilot)
        {
            //Ensure single usage.
            creatingPilot = true;
            //Unsibscribe
            GameCore.PlayerInput.Menu.Cancel.performed -= BackToName;
            AudioManager.Instance?.PlaySFX(AudioManager.Instance.ConfirmSFX);

            SavePilot();
            // A rejected save clears the flag: Cancel goes back to name entry again.
            if (!creatingPilot) GameCore.PlayerInput.Menu.Cancel.performed += BackToName;
        }
    }

    private void ConfirmAvatar(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        Debug.Log("Avatar Confirmed");
    }

    private void FocusButtons()
    {
        nameInput.interactable = false;

        avatarAreaNavigator.enabled = false;
        buttonAreaNavigator.enabled = true;

        //Set UI Prompts
        GameCore.PlayerInput.Menu.Cancel.performed += BackToAvatar;
        UIUtilityCanvas.Instance.PromptPanel.Clear();
    }

    private void CloseCreator(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        GameCore.PlayerInput.Menu.Confirm.performed -= ConfirmName;
        GameCore.PlayerInput.Menu.Cancel.performed -= CloseCreator;

        Cancel();
    }

    private void BackToName(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        GameCore.PlayerInput.Menu.Cancel.performed -= BackToName;
        AudioManager.Instance?.PlaySFX(AudioManager.Instance.CancelSFX);

        FocusNameInput();
    }

    private void BackToAvatar(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        GameCore.PlayerInput.Menu.Cancel.performed -= BackToAvatar;
        AudioManager.Instance?.PlaySFX(AudioManager.Instance.CancelSFX);

        FocusAvatars();
    }

    private void SelectCurrentOrFirstAvatar()
    {
    }

    /// <summary>
    /// The avatar comes from the current EventSystem selection, so this must run while an avatar
    /// item is selected.
    /// </summary>
    public void SavePilot()
    {
        //Get Pilot Info
        var avatarData = EventSystem.current.currentSelectedGameObject.GetComponent<UIAvatarItem>();

        //Prevent empty data
        if (string.IsNullOrWhiteSpace(nameInput.text) || avatarData == null)
        {
            // Clearing the flag lets a later avatar click try again.
            creatingPilot = false;
            return;
        }

        //Create and initilaize pilotData
        var pilot = new PilotData();
        pilot.Name = nameInput.text;
        pilot.AvatarID = avatarData.AvatarData.ID;
        // Both timestamps are in UTC, taken as separate reads a moment apart.
        pilot.LastTimeLoaded = new DateAndTime(DateTime.UtcNow);
        pilot.CreationTime = new DateAndTime(DateTime.UtcNow);
        pilot.PlayTime = 0;

        //Send confirmation to parent to destroy this panel
        PilotDataConfirmed?.Invoke(pilot);
    }

    public void Cancel()
    {
        // The owner decides what happens on cancel, such as closing the panel.
        PlayerCanceled?.Invoke();
    }

    /// <summary>
    /// This function can be used when panel is closed before destroying it.
    /// Closing the panel instead of destroying allows reusing it.
    /// </summary>
    private void DestroyElementsInContent()
    {
        // Children are walked from last to first, and each one's Clicked handler is removed before
        // it is destroyed. Inactive items are searched too: OnDisable runs once the panel is inactive.
        for (int i = content.transform.childCount - 1; i >= 0; i--)
        {
            content.transform.GetChild(i).GetComponentInChildren<UIAvatarItem>(true).Clicked -= ConfirmAvatar;
            Destroy(content.transform.GetChild(i).gameObject);
        }
    }

    private void OnDisable()
    {
        // Stopping the coroutine keeps a pending FocusNameInput from running after the panel is
        // disabled.
        StopAllCoroutines();
        DestroyElementsInContent();
        creatingPilot = false;

        // Every handler any step may have added is removed; removing one that was never added does
        // nothing.
        GameCore.PlayerInput.Menu.Confirm.performed -= ConfirmName;
        GameCore.PlayerInput.Menu.Cancel.performed -= CloseCreator;
        GameCore.PlayerInput.Menu.Cancel.performed -= BackToName;
        GameCore.PlayerInput.Menu.Cancel.performed -= BackToAvatar;
    }
}

/*
 * Shows saved pilots as a reusable list of rows and turns player input into Confirm, Delete and
 * Cancel events for its owner. DisplayPilotList binds each pooled child to a pilot and forwards
 * that row's PilotSelected to Confirm. A Delete press reads the selected row and stores its pilot
 * and name in fields. It then drops the input handlers and disables the navigator while a yes/no
 * choice is shown. A yes raises Delete and shows a follow-up notice, and both paths end by
 * re-enabling the navigator and calling GetFocus.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

public class PilotLoad : UIPanel
{
    #region Fields
    [SerializeField] private UIPilotLoadData uiPilotLoadData;
    [SerializeField] private ScrollViewContentAutoScroll contentScroll;
    [SerializeField] private MenuNavigator pilotAreaNavigator;
    [SerializeField] private GameObject content;

    public delegate void PilotDataDelegate(PilotData pilotData);
    public event PilotDataDelegate Confirm;
    public event PilotDataDelegate Delete;
    public event Action Cancel;
    #endregion
    private void OnEnable()
    {
        GetFocus();
    }

    /// <summary>
    /// Each call adds the handlers again, so it is paired with LoseFocus (in PilotDelete or
    /// OnDisable) to keep one handler per action and one event per press.
    /// </summary>
    private void GetFocus()
    {
        GameCore.PlayerInput.Menu.Delete.performed += PilotDelete;
        GameCore.PlayerInput.Menu.Cancel.performed += PlayerCanceled;
    }

    /// <summary>
    /// Existing children are reused: child i shows pilot i when the list has one, and the rest are
    /// hidden. With 2 pilots and 4 children, children 0 and 1 are bound and shown and 2 and 3 are
    /// hidden. Old PilotSelected handlers are removed first, so a row bound again does not raise
    /// Confirm twice.
    /// </summary>
    public void DisplayPilotList(PilotDataList pilotDataList)
    {
        //Destroy previous data and unsubscribe.
        DestroyElementsInContent();

        //Recycle game objects, le save intancing and destroying obj.
        for (int i = 0; i < content.transform.childCount; i++)
        {
            var pilotData = content.transform.GetChild(i).GetComponent<UIPilotLoadData>();

            if (i < pilotDataList.List.Count)
            {
                //If there is data to initialize, wake inactive obj in pool and subscribe to events.
                pilotData.Initialize(pilotDataList.List[i]);
                pilotData.PilotSelected += PilotSelected;
                pilotData.gameObject.SetActive(true);
            }
            else
            {
                //Hide all unused data objects.
                pilotData.gameObject.SetActive(false);
            }
        }
        contentScroll.LoadItems();
        //Debounce pilot selection area if no pilot is selected.
        if(pilotName == null)
        {
            // pilotName is set only while a delete is pending. This toggle therefore runs on a
            // normal display, but not when the list is redrawn from inside the Delete event.
            pilotAreaNavigator.enabled = false;
            pilotAreaNavigator.enabled = true;
        }
    }

    private void PilotSelected(PilotData pilotData)
    {
        if (pilotData == null)
        {
            return;
        }

        Confirm?.Invoke(pilotData);
    }

    private PilotData pilotData;
    private string pilotName;
    private void PilotDelete(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        // The selected object may be a child of the row, so the row is found through its parents.
        // If nothing is selected or no row is found, pilotName stays null and the method returns
        // without showing a prompt.
        var uiPilotLoadData = EventSystem.current.currentSelectedGameObject?.GetComponentInParent<UIPilotLoadData>();
        pilotData = uiPilotLoadData?.PilotData;
        pilotName = pilotData?.Name;

        if (UIUtilityCanvas.Instance.ChoicePanel == null || pilotName == null)
        {
            return;
        }

        //Lose Focus
        LoseFocus();

        //Totaly lose focus.
        pilotAreaNavigator.enabled = false;

        // The name fills the request text's Arguments before Display runs. The handler added after
        // it removes itself on its first response.
        GameCore.ChoiceDictionary.DeletePilotRequest.Arguments = new object[] { pilotName };
        UIUtilityCanvas.Instance.ChoicePanel.Display(1, GameCore.ChoiceDictionary.DeletePilotRequest, GameCore.ChoiceDictionary.OptionYes, GameCore.ChoiceDictionary.OptionNo);
        UIUtilityCanvas.Instance.ChoicePanel.ResponseChosen += ChoicePanel_ResponseChosen;
    }

    private void ChoicePanel_ResponseChosen(int response)
    {
        UIUtilityCanvas.Instance.ChoicePanel.ResponseChosen -= ChoicePanel_ResponseChosen;

        // Response 0 deletes, and any other value declines. pilotData is cleared after Delete, but
        // pilotName is kept for the confirmation text until the notice is dismissed.
        if (response == 0)
        {
            Delete?.Invoke(pilotData);
            pilotData = null;
            //Lose Focus
            LoseFocus();

            //Totaly lose focus.
            pilotAreaNavigator.enabled = false;

            GameCore.ChoiceDictionary.DeletePilotConfirmation.Arguments = new object[] { pilotName };
            UIUtilityCanvas.Instance.ChoicePanel.Display(1, GameCore.ChoiceDictionary.DeletePilotConfirmation, GameCore.ChoiceDictionary.OptionOk);
            UIUtilityCanvas.Instance.ChoicePanel.ResponseChosen += ChoicePanel_ResponseChosen1;
            return;
        }

        ////Get Focus
        pilotName = null;
        // Declined: the pending name is cleared, and navigation and input are restored.
        pilotAreaNavigator.enabled = true;
        GetFocus();
    }

    private void ChoicePanel_ResponseChosen1(int response)
    {
        // Dismissing the post-delete notice ends the delete flow the same way a declined request
        // does.
        UIUtilityCanvas.Instance.ChoicePanel.ResponseChosen -= ChoicePanel_ResponseChosen1;

        ////Get Focus
        pilotName = null;
        pilotAreaNavigator.enabled = true;
        GetFocus();
    }

    private void PlayerCanceled(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        Cancel?.Invoke();
    }

    /// <summary>
    /// This function can be used when panel is closed before destroying it.
    /// Closing the panel instead of destroying allows object reusage.
    /// </summary>
    private void DestroyElementsInContent()
    {
        // Only the row handlers are removed here; the rows stay for DisplayPilotList to reuse.
        for (int i = 0; i < content.transform.childCount; i++)
        {
            UIPilotLoadData pilotData = content.transform.GetChild(i).gameObject.GetComponent<UIPilotLoadData>();
            if (pilotData != null)
            {
                //Unsubscribe from all active events.
                pilotData.PilotSelected -= PilotSelected;
            }
        }
    }

    private void LoseFocus()
    {
        GameCore.PlayerInput.Menu.Delete.performed -= PilotDelete;
        GameCore.PlayerInput.Menu.Cancel.performed -= PlayerCanceled;
    }

    private void OnDisable()
    {
        //Avoid having focus when deactivating.
        pilotAreaNavigator.enabled = false;

        //Clear data and unsubscribe events.
        DestroyElementsInContent();

        LoseFocus();
    }
}

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.InputSystem;


/// <summary>
/// A menu that moves focus over its active child Selectables with the Menu input map, plays confirm
/// and cancel sounds, and can restore the last focused item when re-enabled.
/// </summary>
public class MenuNavigator : UIPanel
{
    public enum OrientationMode
    {
        Horizontal,
        Vertical,
        Both,
        None
    };


    /// <summary>
    /// The direction the navigation setup will go.
    /// Note: Buttons in the menu should be set to vertical explicit navigation.
    /// </summary>
    [SerializeField]
    private OrientationMode orientation;


    /// <summary>
    /// A time interval before setting the focus on an item.
    /// </summary>
    [SerializeField, Range(0, 3)]
    private float initializationWaitTime;


    /// <summary>
    /// Index of the first highlighted item when navigating menu.
    /// </summary>
    [SerializeField, Range(-1, 99)]
    private int firstSelectedIndex;


    /// <summary>
    /// The cancel button of the menu.
    /// </summary>
    [SerializeField]
    private Button cancelButton;


    /// <summary>
    /// The methods that are called when player clicks cancel.
    /// </summary>
    public event System.Action PlayerCanceled;


    /// <summary>
    /// Determines if the MenuNavigator should remember the last selected option
    /// every time the game object is re-enabled.
    /// </summary>
    [SerializeField]
    private bool memorizeLastSelected;


    /// <summary>
    /// Determines if the menu input should be entirely disabled when the panel is hidden.
    /// </summary>
    [SerializeField]
    private bool disableMenuInputWhenHidden;


    /// <summary>
    /// All the selectable on screen to be selected.
    /// </summary>
    private List<Selectable> selectables = new List<Selectable>();


    /// <summary>
    /// Remembers the last selected item.
    /// </summary>
    private Selectable lastSelected;
    

    /// <summary>
    /// Determines if children should be set interactable just
    /// because the game object is active. 
    /// <para></para>
    /// Works only for UI Selectables.
    /// </summary>
    [SerializeField]
    private bool setChildrenInteractableWhenActive;
    

    /// <summary>
    /// The index of the currently selected selectable.
    /// </summary>
    protected int selectedIndex;


    /// <summary>
    /// Determines if the navigator is currently allowed to move across buttons.
    /// </summary>
    protected bool hasFocus;


    /// <summary>
    /// Returns the item that is currently focused on.
    /// </summary>
    /// <returns></returns>
    public Selectable GetSelectedItem()
    {
        // Safety
        if (selectedIndex >= 0 && selectedIndex < selectables.Count)
        {
            return selectables[selectedIndex];
        }

        // Not safe
        else
        {
            return null;
        }
    }


    /// <summary>
    /// The index is seeded here, but Initialize resets it again on every enable.
    /// </summary>
    protected virtual void Awake()
    {
        // Setup when game loads
        selectedIndex = firstSelectedIndex;
    }


    protected virtual void OnEnable()
    {
        // Setup every time gameobject is re/initialized
        StartCoroutine(Initialize());
    }


    /// <summary>
    /// Initializes the highlighting item and navigation.
    /// </summary>
    private IEnumerator Initialize()
    {
        Selectable itemToSelect = null;

        // Disable player input
        GameCore.PlayerInput.Menu.Disable();

        // Because this gets called when the game object is initialized,
        // we need to wait for all children to be enabled or it will fuck everything up
        selectables = GetComponentsInChildren<Selectable>(true).ToList();
        for (int i = selectables.Count - 1; i >= 0; i--)
        {
            // No good
            if (!selectables[i].gameObject.activeSelf)
            {
                selectables.RemoveAt(i);
            }

            // Good
            else if (setChildrenInteractableWhenActive)
            {
                selectables[i].interactable = true;
            }
        }

        // Decide what item to be highlighted
        if (memorizeLastSelected && lastSelected != null && selectables.Contains(lastSelected))
        {
            itemToSelect = lastSelected;
            selectedIndex = selectables.IndexOf(lastSelected);
        }
        else
        {
            selectedIndex = firstSelectedIndex;

            // Its INVALID !
            // Set as -1 so when player clicks up and down, itll be adjusted
            if (selectedIndex >= selectables.Count || selectedIndex <= -1)
            {
                Debug.Log($"No item automatically selected: {(selectedIndex <= -1 ? "on purpose" : "index is " + selectedIndex.ToString() + " but selectables are " + selectables.Count.ToString())}");
                selectedIndex = -1;
            }

            // Its VALID !
            // Select item and we are done
            else
            {
                itemToSelect = selectables[selectedIndex];
            }
        }

        // Wait a tiny bit to avoid seeing stupid shit happening when the flying thing goes on top of this bullshit
        if (initializationWaitTime != 0)
        {
            // This uses real time, so the wait also elapses when Time.timeScale is 0.
            yield return new WaitForSecondsRealtime(initializationWaitTime);
        }

        // At END of coroutine, finally select
        if (itemToSelect != null && itemToSelect.interactable)
        {
            itemToSelect.Select();
        }

        // Allow the player to move in the menu from here on
        GameCore.PlayerInput.Menu.Enable();
        // Subscriptions made by GetFocus are undone only by LoseFocus, which OnDisable calls.
        GetFocus();
        yield return null;
    }


    /// <summary>
    /// Allows the player to navigate the menu
    /// </summary>
    protected void GetFocus()
    {
        GameCore.PlayerInput.Menu.Move.performed += MoveInMenu;
        GameCore.PlayerInput.Menu.Confirm.performed += Confirm;
        GameCore.PlayerInput.Menu.Cancel.performed += Cancel;
        hasFocus = true;
    }


    protected void Update()
    {
        // It doesnt have focus :(
        if (!hasFocus)
        {
            return;
        }

        // Because apparently we cant click with mouse and use UI keyboard navigation at the same time
        if (EventSystem.current?.currentSelectedGameObject == null &&
            selectedIndex >= 0 && selectedIndex < selectables.Count &&
            selectables[selectedIndex].interactable)
        {
            EventSystem.current?.SetSelectedGameObject(selectables[selectedIndex].gameObject);
        }
    }


    /// <summary>
    /// To navigate the menu up or down/left or right.
    /// </summary>
    /// <param name="obj"></param>
    private void MoveInMenu(InputAction.CallbackContext obj)
    {
        // Get input
        Vector2 input = obj.ReadValue<Vector2>();

        // Unexpected error
        if (selectedIndex == -1 || selectedIndex >= selectables.Count)
        {
            SelectFirst();
        }

        // Horizontal
        else if ((orientation == OrientationMode.Horizontal || orientation == OrientationMode.Both) && Mathf.Abs(input.x) > 0.5f)
        {
            // Right
            if (input.x > 0.5f)
            {
                MoveRight();
            }

            // Left
            else if (input.x < -0.5f)
            {
                MoveLeft();
            }
        }

        // Vertical
        else if (orientation == OrientationMode.Vertical || orientation == OrientationMode.Both)
        {
            // Up
            if (input.y > 0.5f)
            {
                MoveUp();
            }

            // Down
            else if (input.y < -0.5f)
            {
                MoveDown();
            }
        }
    }


    /// <summary>
    /// Selects the first element of the current list.
    /// </summary>
    private void SelectFirst()
    {
        if (selectables == null || selectables.Count == 0) return;

        selectedIndex = 0;
        Navigate();
    }


    /// <summary>
    /// The player wants to go up.
    /// </summary>
    private void MoveUp()
    {
        // Up and left step backward and down and right step forward. Both wrap around the ends of
        // the list.
        if (selectedIndex == 0)
        {
            selectedIndex = selectables.Count - 1;
        }
        else
        {
            selectedIndex -= 1;
        }

        Navigate();
    }
    

    /// <summary>
    /// The player wants to go down.
    /// </summary>
    private void MoveDown()
    {
        if (selectedIndex == selectables.Count - 1)
        {
            selectedIndex = 0;
        }
        else
        {
            selectedIndex += 1;
        }

        Navigate();
    }


    /// <summary>
    /// The player wants to go right.
    /// </summary>
    private void MoveRight()
    {
        if (selectedIndex == selectables.Count - 1)
        {
            selectedIndex = 0;
        }
        else
        {
            selectedIndex += 1;
        }

        Navigate();
    }


    /// <summary>
    /// The player wants to go left.
    /// </summary>
    private void MoveLeft()
    {
        if (selectedIndex == 0)
        {
            selectedIndex = selectables.Count - 1;
        }
        else
        {
            selectedIndex -= 1;
        }

        Navigate();
    }


    /// <summary>
    /// Sets the final focus on the element being navigated.
    /// </summary>
    protected virtual void Navigate(bool playSound = true)
    {
        // With None the index still changes, but nothing is selected.
        if (orientation == OrientationMode.None)
        {
            return;
        }

        selectables[selectedIndex].Select();
    }    


    /// <summary>
    /// When the player confirms the highlighted item.
    /// </summary>
    /// <param name="obj"></param>
    private void Confirm(InputAction.CallbackContext obj)
    {
        // Sound feedback
        if (EventSystem.current.currentSelectedGameObject != null)
        {
            AudioManager.Instance?.PlaySFX(AudioManager.Instance.ConfirmSFX, 1f);
        }
    }


    /// <summary>
    /// When the player cancels the current highlight
    /// </summary>
    /// <param name="obj"></param>
    private void Cancel(InputAction.CallbackContext obj)
    {
        // Defined cancel button
        if (cancelButton != null && cancelButton.isActiveAndEnabled)
        {
            cancelButton.onClick.Invoke();
            AudioManager.Instance?.PlaySFX(AudioManager.Instance.CancelSFX, 1f);
        }

        // Generic cancel
        else
        {
            OnPlayerCanceled();
        }
    }


    protected void OnPlayerCanceled()
    {
        PlayerCanceled?.Invoke();
    }


    /// <summary>
    /// Removes the player's ability to navigate the menu.
    /// </summary>
    protected void LoseFocus()
    {
        GameCore.PlayerInput.Menu.Move.performed -= MoveInMenu;
        GameCore.PlayerInput.Menu.Confirm.performed -= Confirm;
        GameCore.PlayerInput.Menu.Cancel.performed -= Cancel;

        // Memorize last selected
        lastSelected = EventSystem.current?.currentSelectedGameObject?.GetComponent<Selectable>();

        // Reset selectables
        if (setChildrenInteractableWhenActive)
        {
            foreach (Selectable comp in selectables)
            {
                comp.interactable = false;
            }
        }
        // The list is emptied here and rebuilt by Initialize on the next enable.
        selectables.Clear();
        hasFocus = false;

        // Deselect current selectable
        EventSystem.current?.SetSelectedGameObject(null);
    }


    protected virtual void OnDisable()
    {
        // Stopping a pending Initialize prevents it from re-enabling menu input and taking focus
        // after the panel is hidden.
        StopAllCoroutines();
        LoseFocus();

        if (disableMenuInputWhenHidden)
        {
            GameCore.PlayerInput.Menu.Disable();
        }
    }
}

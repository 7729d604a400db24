/*
 * Shows a choice dialog with one to three localized options. Display picks and labels the buttons
 * and scales the panel in. A click calls Choice, which strips the click listeners and scales the
 * panel out. HidePanel then clears and deactivates the buttons, restores the Menu input state
 * saved by Display, and raises ResponseChosen with the option index. The chosen flag keeps further
 * clicks from starting a second hide until the next display has finished opening.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Localization;

public class ChoicePanelManager : MonoBehaviour
{
    [SerializeField]
    protected TextMeshProUGUI textbox;
    [SerializeField]
    protected MenuNavigator optionsNavigator;
    [SerializeField]
    protected Button button_0;
    [SerializeField]
    protected Button button_1;
    [SerializeField]
    protected Button button_2;
    [SerializeField]
    protected float transitionTime;
    Button[] buttons;
    bool chosen, wasMenuInputEnabled;

    public event ChoicePanelResponseDelegate ResponseChosen;

    public void Display(float scale, LocalizedString message, params LocalizedString[] options) {
        wasMenuInputEnabled = GameCore.PlayerInput.Menu.enabled;

        textbox.text = message.GetLocalizedString();
        // One option uses the middle button, two use the outer pair, and three use all of them.
        // With any other count, buttons keeps the array from an earlier call.
        if (options.Length == 1) {
            buttons = new Button[] { button_1 };
        }
        else if (options.Length == 2) {
            buttons = new Button[] { button_0, button_2 };
        }
        else if (options.Length == 3) {
            buttons = new Button[] { button_0, button_1, button_2 };
        }

        for (int i = 0; i < options.Length && i < buttons.Length; i++) {
            // The buttons of an earlier dialog were deactivated on hide, so inactive ones are searched
            // too.
            TextMeshProUGUI buttonText = buttons[i].GetComponentInChildren<TextMeshProUGUI>(true);
            RectTransform buttonTransform = buttons[i].GetComponentInChildren<RectTransform>(true);
            // Copied so each listener captures its own index rather than the shared loop variable.
            int value = i;
            // A null option, or a button lacking a label or RectTransform, gets no text, listener
            // or activation. Later buttons are still processed.
            if (options[i] != null && buttonText != null && buttonTransform != null) {
                buttonText.text = options[i].GetLocalizedString();
                buttons[i].onClick.AddListener(delegate { Choice(value); });
                buttons[i].gameObject.SetActive(true);
            }
        }

        StartCoroutine(DisplayPanel(scale));
    }

    /// <summary>
    /// Grows the panel from zero to the given scale over transitionTime unscaled seconds.
    /// Navigation is enabled and chosen is reset only after the growth ends, so clicks during a
    /// repeat display's growth are ignored.
    /// </summary>
    IEnumerator DisplayPanel(float scale) {
        float t = 0f;

        while (t < transitionTime) {
            t += Time.unscaledDeltaTime;
            this.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one * scale, t / transitionTime);
            yield return null;
        }

        optionsNavigator.enabled = true;
        chosen = false;
    }

    /// <summary>
    /// Removing every listener here matters because Display adds a fresh one per button each time.
    /// Without it, clicks on a reused button would fire several choices.
    /// </summary>
    public void Choice(int option) {
        if (chosen) {
            return;
        }
        chosen = true;

        for (int i = 0; i < buttons.Length; i++) {
            buttons[i].onClick.RemoveAllListeners();
        }

        StartCoroutine(HidePanel(option));
    }

    /// <summary>
    /// Shrinks from whatever scale the panel has now, so the animation is smooth even if growth had
    /// not finished.
    /// </summary>
    IEnumerator HidePanel(int option) {
        Vector3 scale = this.transform.localScale;
        float t = 0f;

        while (t < transitionTime) {
            t += Time.unscaledDeltaTime;
            this.transform.localScale = Vector3.Lerp(scale, Vector3.zero, t / transitionTime);
            yield return null;
        }

        // Labels are cleared and buttons deactivated before ResponseChosen fires, so a handler
        // that calls Display again starts from hidden buttons.
        textbox.text = "";

        for (int i = 0; i < buttons.Length; i++) {
            TextMeshProUGUI buttonText = buttons[i].GetComponentInChildren<TextMeshProUGUI>();
            if (buttonText != null) {
                buttonText.text = "";
            }
            buttons[i].gameObject.SetActive(false);
        }

        optionsNavigator.enabled = false;

        // Puts the Menu action map back to its enabled or disabled state captured when Display was
        // called.
        if (wasMenuInputEnabled) {
            GameCore.PlayerInput.Menu.Enable();
        } else {
            GameCore.PlayerInput.Menu.Disable();
        }

        ResponseChosen?.Invoke(option);
    }

    /// <summary>
    /// Receives the zero-based index of the chosen entry in the options passed to Display.
    /// </summary>
    public delegate void ChoicePanelResponseDelegate(int response);
}

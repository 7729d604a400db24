/*
 * Runs a dialogue box that shows a list of localized messages one after another with a typewriter
 * effect. Display opens the panel, drops Time.timeScale to 0.001 and enables the CloseMessage
 * action. While a message types out, CloseMessage only removes the per-character delay. Once
 * typing ends, the next CloseMessage press advances. After the last message, time scale is
 * restored, the action is disabled, the panel closes and MessagePanelClosed is raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization;
using TMPro;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class MessagePanelManager : UIPanel {
    [SerializeField]
    private Image avatarImage;
    [SerializeField]
    private TextMeshProUGUI nameText;
    [SerializeField]
    private TextMeshProUGUI messageText;
    [SerializeField]
    private TextMeshProUGUI promptText;
    [SerializeField]
    private string separator;

    private bool skipMessageAnimation; 
    private int currentMessageIndex;
    private LocalizedString[] messages;

    public event Action MessagePanelClosed;

    public void Display(Sprite avatar, string name, LocalizedString[] messages) {
        this.messages = messages;
        avatarImage.sprite = avatar;
        nameText.text = name;
        promptText.text = GameCore.ReplaceWildcards("[ActCloseMessage]", separator);
        currentMessageIndex = 0;
        StartCoroutine(OpenAsync(() => {
            Time.timeScale = 0.001f;
            GameCore.PlayerInput.Menu.CloseMessage.Enable(); 
            StartCoroutine(DisplayMessageText());
        }));
    }

    IEnumerator DisplayMessageText() {
        string fullMessage = messages[currentMessageIndex].GetLocalizedString();
        // Wildcards in message bodies are always joined with ", " rather than the inspector
        // separator, which is used only for the prompt.
        fullMessage = GameCore.ReplaceWildcards(fullMessage, ", ");
        messageText.text = "";
        // The full message is first laid out invisibly with a 40 point cap. Its resulting size
        // then becomes the cap, so under auto-sizing the partially typed text never renders larger
        // than the finished message.
        Color temp = messageText.color;
        temp.a = 0f;
        messageText.color = temp;
        messageText.fontSizeMax = 40f;
        messageText.text = fullMessage;
        // Realtime wait, because game time runs at 0.001 while the panel is open. It also lets at
        // least a frame pass before fontSize is read.
        yield return new WaitForSecondsRealtime(0.05f);
        messageText.fontSizeMax = messageText.fontSize;
        messageText.text = "";
        temp.a = 1f;
        messageText.color = temp;

        skipMessageAnimation = false;

        // Subscribed only during typing and swapped for MessageConfirmed afterwards. This way the
        // press that skips typing does not also advance to the next message.
        GameCore.PlayerInput.Menu.CloseMessage.performed += SkipMessageAnimation;

        for (int i = 0; i < fullMessage.Length; i++) {
            if (!skipMessageAnimation) {
                // Once skipped, the remaining characters are appended without yielding, so the
                // rest of the message appears in the same frame.
                yield return new WaitForSecondsRealtime(0.02f);
            }

            // Rich-text tags such as <b> are appended whole, so a half-written tag never shows as
            // literal text. A '<' with no later '>' is typed as an ordinary character.
            if (fullMessage[i] != '<') {
                messageText.text += fullMessage[i];
            }
            else {
                int rAngleBracket = fullMessage.IndexOf('>', i);
                if (rAngleBracket > i) {
                    string tmpTag = fullMessage.Substring(i, rAngleBracket - i + 1);
                    messageText.text += tmpTag;
                    i = rAngleBracket;
                }
                else {
                    messageText.text += fullMessage[i];
                }
            }
        }

        GameCore.PlayerInput.Menu.CloseMessage.performed -= SkipMessageAnimation;
        GameCore.PlayerInput.Menu.CloseMessage.performed += MessageConfirmed;
    }

    void SkipMessageAnimation(InputAction.CallbackContext obj) {
        skipMessageAnimation = true;
    }

    void MessageConfirmed(InputAction.CallbackContext obj) {
        // Unsubscribes first, so one press advances exactly one message.
        GameCore.PlayerInput.Menu.CloseMessage.performed -= MessageConfirmed;

        currentMessageIndex++;
        if (currentMessageIndex < messages.Length) {
            StartCoroutine(DisplayMessageText());
            return;
        }

        StartCoroutine(HideMessage());
    }

    IEnumerator HideMessage() {
        Time.timeScale = 1f;
        GameCore.PlayerInput.Menu.CloseMessage.Disable();
        yield return StartCoroutine(CloseAsync(() => {
            messageText.text = "";
            MessagePanelClosed?.Invoke();
        }));
    }
}

/*
 * Drives a bar of input prompts. AddPrompt fills a fixed set of prompt rows in order; the bar
 * slides into view when the first row is filled and slides out when Clear hides every row. Clear
 * runs at Start and on each active scene change, so prompts don't carry over between scenes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class UIPromptPanel : MonoBehaviour
{
    #region Editor Fields

    [SerializeField]
    private UIPrompt[] prompts;

    [SerializeField]
    private string separator = " / ";

    #endregion

    #region Fields

    private RectTransform rect;

    private int activePrompts;

    #endregion

    #region Class Implementation

    // Initialization
    private void Awake()
    {
        rect = GetComponent<RectTransform>();
    }

    private void Start()
    {
        // The scene event is static, so OnDestroy must unsubscribe or the handler would keep
        // firing for a destroyed panel.
        SceneManager.activeSceneChanged += SceneChanged;
        Clear();
    }

    private void OnDestroy()
    {
        SceneManager.activeSceneChanged -= SceneChanged;
    }

    private void SceneChanged(Scene arg0, Scene arg1)
    {
        Clear();
    }

    // Behaviour
    public void Clear()
    {
        foreach (UIPrompt prompt in prompts)
        {
            prompt.gameObject.SetActive(false);
        }
        // activePrompts is both the count of shown rows and the index of the next free one.
        activePrompts = 0;

        StartCoroutine(AnimatePrompt(false));
    }

    public void AddPrompt(InputAction action, string actionText, GameCore.Restrictions restriction = GameCore.Restrictions.None)
    {
        if (action == null || actionText == null)
        {
            return;
        }

        // Capacity is the length of prompts; with 3 rows a fourth call only logs and returns.
        if (activePrompts == prompts.Length)
        {
            Debug.Log("Max number of prompts reached!");
            return;
        }

        prompts[activePrompts].Display(action, separator, actionText, restriction);

        activePrompts++;
        // Only the first prompt after a Clear starts the slide-in; later ones join a bar already
        // in view.
        if (activePrompts == 1)
        {
            StartCoroutine(AnimatePrompt(true));
        }
    }

    /// <summary>
    /// Slides the bar over 0.2 s from its current anchored y, in canvas units like its height.
    /// Unscaled time keeps it moving while the game is paused. Hidden means y = -height, for
    /// example -60 for a bar 60 high.
    /// </summary>
    private IEnumerator AnimatePrompt(bool visible)
    {
        float t = 0;
        float startPosY = rect.anchoredPosition.y;
        float endPosY = visible ? 0 : -rect.sizeDelta.y;
        Vector2 position = rect.anchoredPosition;

        // The do-while moves at least one frame, and Lerp clamps t / 0.2 above 1, so the last
        // frame lands exactly on endPosY.
        do
        {
            t+= Time.unscaledDeltaTime;
            position.y = Mathf.Lerp(startPosY, endPosY, t / 0.2f);
            rect.anchoredPosition = position;
            yield return null;
        } while (t < 0.2f);
    }

    #endregion
}

/*
 * Runs the title screen: it plays a timed intro, then opens the pilot creation, pilot load and
 * options panels from the main menu and starts play with a chosen pilot. Awake turns off input and
 * sets each intro element to its starting look. Start plays the full or quick intro, and each ends
 * in AllowPlayerControl. Each panel opener disables the main menu navigator and subscribes to the
 * panel's events once it has opened. The matching cancel handler unsubscribes, clears prompts and
 * re-enables the navigator after the panel closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

public class PilotMenuHandler : MonoBehaviour
{
    #region Fields
    [SerializeField] private MenuNavigator mainMenuNavigator;

    [SerializeField] private PilotCreator pilotCreator;
    [SerializeField] private PilotLoad pilotLoad;

    [Header("Initial Animation Elements")]
    [SerializeField] private ImageAlphaController background;
    [SerializeField] private ImageAlphaController cydabexLogoImage;
    [SerializeField] private ImageAlphaController gameLogoImage;
    [SerializeField] private TMPHandler creditsText;
    [SerializeField] private List<ImageAlphaController> menuButtonImages;
    [SerializeField] private List<TMPHandler> menuButtonTexts;

    [SerializeField] private Transform pilotDisplayContainer;
    [SerializeField] private UIPilotLoadData pilotDisplay;

    private PilotDataList pilotDataList;
    private Button[] menuButtons;
    /// <summary>
    /// Count of stored pilots. It is read in Start, lowered on each delete, and checked by NewPilot
    /// against GameCore.MaxPilots.
    /// </summary>
    private int currentPilots;
    private Coroutine introAnimation;
    /// <summary>
    /// Static, so it outlives this object. Once the full intro has finished or been skipped, a
    /// later Start in the same run plays the quick intro and does not call GameCore.LoadResources.
    /// </summary>
    private static bool skipIntro;
    #endregion

    private void Awake()
    {
        // All input stays off until an intro reaches AllowPlayerControl. Only Confirm is turned on
        // earlier, partway through the full intro, so that it can skip.
        GameCore.PlayerInput.Disable();
        mainMenuNavigator.enabled = false;

        menuButtons = mainMenuNavigator.GetComponentsInChildren<Button>();

        foreach (var menuButton in menuButtons)
        {
            menuButton.enabled = false;
        }

        // These calls use a second argument of 0, set against the timed fades in the intros: the
        // background starts at 1 and every other element at 0.
        background.Fade(1, 0);
        cydabexLogoImage.Fade(0, 0);
        gameLogoImage.Fade(0, 0);
        creditsText.Fade(0, 0);
        foreach (var image in menuButtonImages)
        {
            image.Fade(0, 0);
        }
        foreach (var text in menuButtonTexts)
        {
            text.Fade(0, 0);
        }
    }

    private void Start()
    {
        if (!skipIntro)
        {
            introAnimation = StartCoroutine(IntroAnimation());
            //Load game resources
            GameCore.LoadResources();
        }
        else
        {
            StartCoroutine(QuickIntroAnimation());
        }
        // Pilot rows are built alongside whichever intro runs.
        StartCoroutine(InstantiatePilotDisplay());
        currentPilots = PilotDataList.Load().List.Count;
    }

    /// <summary>
    /// The waits use real time, so Time.timeScale does not affect them. Skipping is possible after
    /// 3 seconds (1 + 2), and control is given after 16.3 seconds (1 + 2 + 2 + 2 + 4.1 + 2.2 + 3).
    /// </summary>
    private IEnumerator IntroAnimation()
    {
        yield return new WaitForSecondsRealtime(1);
        cydabexLogoImage.Fade(1, 2);

        yield return new WaitForSecondsRealtime(2);

        GameCore.PlayerInput.Menu.Confirm.Enable();
        GameCore.PlayerInput.Menu.Confirm.performed += IntroAnimationSkipped;

        yield return new WaitForSecondsRealtime(2);

        cydabexLogoImage.Fade(0, 1);

        yield return new WaitForSecondsRealtime(2);

        background.Fade(0, 3);

        gameLogoImage.Fade(1, 3);

        yield return new WaitForSecondsRealtime(4.1f);

        creditsText.Fade(1, 1);

        yield return new WaitForSecondsRealtime(2.2f);

        foreach (var image in menuButtonImages)
        {
            image.Fade(1, 1);
        }
        foreach (var text in menuButtonTexts)
        {
            text.Fade(1, 1);
        }

        yield return new WaitForSecondsRealtime(3);

        AllowPlayerControl();

        skipIntro = true;
    }

    private void IntroAnimationSkipped(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        GameCore.PlayerInput.Menu.Confirm.performed -= IntroAnimationSkipped;
        skipIntro = true;

        // Stops the full intro before the quick version starts, so they never run together; the
        // pilot rows keep being built.
        StopCoroutine(introAnimation);
        StartCoroutine(QuickIntroAnimation());
        AudioManager.Instance?.SkipIntro();
    }

    /// <summary>
    /// Brings every element to its final state in about 1.1 seconds (0.3 + 0.3 + 0.5). It runs at
    /// Start when skipIntro is set, or after a skip.
    /// </summary>
    private IEnumerator QuickIntroAnimation()
    {
        background.Fade(0, 0.3f);
        cydabexLogoImage.Fade(0, 0.3f);
        gameLogoImage.Fade(1, 0.3f);

        yield return new WaitForSecondsRealtime(0.3f);

        creditsText.Fade(1, 0.3f);

        yield return new WaitForSecondsRealtime(0.3f);

        foreach (var image in menuButtonImages)
        {
            image.Fade(1, 0.3f);
        }
        foreach (var text in menuButtonTexts)
        {
            text.Fade(1, 0.3f);
        }


        yield return new WaitForSecondsRealtime(0.5f);
        AllowPlayerControl();
    }

    private void AllowPlayerControl()
    {
        // Removes the skip handler for the case where the full intro ended without a skip;
        // removing a handler that is not attached does nothing.
        GameCore.PlayerInput.Menu.Confirm.performed -= IntroAnimationSkipped;

        foreach (var menuButton in menuButtons)
        {
            var animator = menuButton.GetComponent<Animator>();
            if (animator != null)
            {
                animator.enabled = true;
            }

            menuButton.enabled = true;
        }

        // Enables the whole Menu action map, not only the Confirm action that the intro enabled.
        GameCore.PlayerInput.Menu.Enable();
        mainMenuNavigator.enabled = true;
    }

    private IEnumerator InstantiatePilotDisplay()
    {
        // Creates GameCore.MaxPilots copies of the display row, one per frame.
        for (int i = 0; i < GameCore.MaxPilots; i++)
        {
            Instantiate(pilotDisplay.gameObject, pilotDisplayContainer);
            yield return new WaitForEndOfFrame();
        }
    }

    public void NewPilot()
    {
        // With MaxPilots at 3 and three pilots stored, currentPilots is 3 and the creator does not
        // open.
        if (currentPilots >= GameCore.MaxPilots) { return; }

        mainMenuNavigator.enabled = false;

        // Handlers are added in the callback, so they are attached only after the panel has
        // finished opening.
        StartCoroutine(pilotCreator.OpenAsync(() =>
        {
            pilotCreator.PilotDataConfirmed += SaveNewPilot;
            pilotCreator.PlayerCanceled += PlayerCanceledCreation;
        }));
    }

    private void SaveNewPilot(PilotData pilotData)
    {
        // The list is loaded here only when LoadPilot has not loaded it already.
        if (pilotDataList == null)
            pilotDataList = PilotDataList.Load();

        pilotDataList.AddPilot(pilotData);
        PilotDataList.Save(pilotDataList);

        //Start Game With Pilot
        StartWithPilot(pilotData);
    }

    private void PlayerCanceledCreation()
    {
        //BackToMainMenu
        pilotCreator.PilotDataConfirmed -= SaveNewPilot;
        pilotCreator.PlayerCanceled -= PlayerCanceledCreation;

        AudioManager.Instance?.PlaySFX(AudioManager.Instance.CancelSFX);

        UIUtilityCanvas.Instance.PromptPanel.Clear();

        StartCoroutine(pilotCreator.CloseAsync(() =>
        {
            mainMenuNavigator.enabled = true;
        }));
    }

    public void LoadPilot()
    {
        //Load pilot data and display on UI
        pilotDataList = PilotDataList.Load();
        // The rows are filled before the panel opens. Prompts and event handlers are added once it
        // has opened.
        pilotLoad.DisplayPilotList(pilotDataList);

        mainMenuNavigator.enabled = false;

        //Display form
        StartCoroutine(pilotLoad.OpenAsync(() =>
        {
            //Adding prompts
            UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Cancel, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Cancel"), GameCore.Restrictions.None);
            UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Confirm, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_LoadPilot"), GameCore.Restrictions.None);
            UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Delete, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_DeletePilot"), GameCore.Restrictions.None);

            pilotLoad.Confirm += StartWithPilot;
            pilotLoad.Delete += DeletePilotData;
            pilotLoad.Cancel += PlayerCanceledLoad;
        }));
    }

    private void StartWithPilot(PilotData pilotData)
    {
        //Set current pilot
        GameCore.CurrentPilot = pilotData;

        // The pilot is stamped with the current UTC time and stored through PilotDataList.Update
        // before the scene change is requested, and only if a TransitionManager is present.
        GameCore.CurrentPilot.LastTimeLoaded = new DateAndTime(System.DateTime.UtcNow);

        PilotDataList.Update(GameCore.CurrentPilot);

        //Load simulator
        TransitionManager.Instance?.SetNewScene((int)GameCore.Scenes.MainMenu);
    }

    private void DeletePilotData(PilotData pilotData)
    {
        bool removed = false;
        // Runs from PilotLoad's Delete event and stops at the first entry equal to pilotData by
        // ==. Only after a removal is the list saved, reloaded and shown again, so the rows match
        // what was written.
        for (int i = 0; i < pilotDataList.List.Count && !removed; i++)
        {
            if (pilotDataList.List[i] == pilotData)
            {
                pilotDataList.List.RemoveAt(i);
                currentPilots--;
                removed = true;
            }
        }

        if (removed)
        {
            PilotDataList.Save(pilotDataList);
            pilotDataList = PilotDataList.Load();
            pilotLoad.DisplayPilotList(pilotDataList);
        }
    }

    private void PlayerCanceledLoad()
    {
        pilotLoad.Confirm -= StartWithPilot;
        pilotLoad.Delete -= DeletePilotData;
        pilotLoad.Cancel -= PlayerCanceledLoad;

        // Same teardown as PlayerCanceledCreation, applied to the load panel's three events.
        AudioManager.Instance?.PlaySFX(AudioManager.Instance.CancelSFX);

        UIUtilityCanvas.Instance.PromptPanel.Clear();

        StartCoroutine(pilotLoad.CloseAsync(() =>
        {
            mainMenuNavigator.enabled = true;
        }));
    }

    public void OpenOptions()
    {
        mainMenuNavigator.enabled = false;

        // The options panel belongs to the shared utility canvas, so its cancel handler is
        // attached only while it is open from here.
        StartCoroutine(UIUtilityCanvas.Instance.OptionsPanel.OpenAsync(() =>
        {
            UIUtilityCanvas.Instance.OptionsPanel.PlayerCanceled += PlayerCanceledOptions;
        }));
    }

    private void PlayerCanceledOptions()
    {
        UIUtilityCanvas.Instance.OptionsPanel.PlayerCanceled -= PlayerCanceledOptions;

        AudioManager.Instance?.PlaySFX(AudioManager.Instance.CancelSFX);

        UIUtilityCanvas.Instance.PromptPanel.Clear();

        StartCoroutine(UIUtilityCanvas.Instance.OptionsPanel.CloseAsync(() =>
        {
            mainMenuNavigator.enabled = true;
        }));
    }

    public void ExitGame()
    {
        StartCoroutine(GameCore.CloseGame());
    }
}

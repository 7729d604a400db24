/*
 * Sets up the main menu and routes its buttons. Awake spawns a random background and keeps its
 * StageEnvironment, which Start then uses with a random ViewData to place the camera and shape the
 * stage. A new pilot first gets a welcome message and a tutorial offer; other pilots get menu
 * navigation at once. Each button disables menuNavigator before loading a scene or opening a
 * panel, and it is enabled again only when a choice is declined or a panel closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;

public class MainMenuSceneHandler : MonoBehaviour
{
    [SerializeField] MenuNavigator menuNavigator;
    [SerializeField] CameraControl cameraControl;

    [SerializeField] LocalizedString[] eventFirstStartMsgs;

    [SerializeField] List<GameObject> backgrounds = new List<GameObject>();
    [SerializeField] List<ViewData> views = new List<ViewData>();

    StageEnvironment stageEnvironment;

    void Awake()
    { 
        // Initialize the Main Menu
        var backgroundIndex = Random.Range(0, this.backgrounds.Count);
        // Random.Range with ints excludes the upper bound, so with 3 backgrounds the index is 0, 1
        // or 2.
        GameObject background = Instantiate(this.backgrounds[backgroundIndex]);
        // stageEnvironment is set in Awake because Start reads it, and Awake runs before Start.
        stageEnvironment = background.GetComponent<StageEnvironment>();
        // Since the build being played and the setting of the level are apart from previous, the run is invalid
        GameCore.CurrentRunData.IsValid = false;
    }

    void Start()
    {
        // Set the menu camera;
        var viewIndex = Random.Range(0, this.views.Count);
        // A 0.1 s transition moves the camera almost at once to the chosen view, and the stage is
        // reshaped to that view's sky and ground heights over the same time.
        cameraControl.AlterView(this.views[viewIndex], 0.1f);
        stageEnvironment.TransformStage(
            this.views[viewIndex].SkyHeight,
            this.views[viewIndex].GroundHeight,
            0.1f /* Not too abrupt */);

        // Pilot's first time playing
        if (!GameCore.CurrentPilot.CheckKey(GameCore.PilotEventKeyFirstStart))
        {
            // On this path navigation is not enabled until the tutorial offer is answered with No.
            StartCoroutine(EventFirstStart());
        }
        else
        {
            menuNavigator.enabled = true;
        }
    }

    System.Collections.IEnumerator EventFirstStart()
    {
        // Waiting, before the message panel
        yield return new WaitForSeconds(1.5f);

        UIUtilityCanvas.Instance.MessagePanel.Display(
            GameCore.SorakuAvatar.Icon,
            "Soraku",
            eventFirstStartMsgs);

        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed += EventFirstStartMessagePanelClosed;
    }

    void EventFirstStartMessagePanelClosed()
    {
        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed -= EventFirstStartMessagePanelClosed;

        UIUtilityCanvas.Instance.ChoicePanel.Display(
            1f,
            GameCore.ChoiceDictionary.StartTutorialRequest,
            new LocalizedString[] { GameCore.ChoiceDictionary.OptionYes, GameCore.ChoiceDictionary.OptionNo });
        UIUtilityCanvas.Instance.ChoicePanel.ResponseChosen += EventFirstStartResponseChosen;
    }

    void EventFirstStartResponseChosen(int response)
    {
        UIUtilityCanvas.Instance.ChoicePanel.ResponseChosen -= EventFirstStartResponseChosen;

        // The key is saved whichever answer is given, so the first-start event runs only once per
        // pilot.
        GameCore.CurrentPilot.EventKeys[GameCore.PilotEventKeyFirstStart] = true;
        PilotDataList.Update(GameCore.CurrentPilot);

        if (response == 0) // Yes
        {
            Tutorial();
        }
        else // No
        {
            menuNavigator.enabled = true;
        }
    }

    public void Tutorial()
    {
        // Tutorial
        var aircraftData = GameCore.TutorialDB.TutorialAircraft;

        // Block the menu navigation
        menuNavigator.enabled = false;

        // The run holds only the tutorial level, with the tutorial aircraft and difficulty, in
        // Tutorial mode.
        RunData runData = GameCore.CurrentRunData;
        List<LevelStats> levelList = new List<LevelStats>();
        levelList.Add(GameCore.TutorialDB.TutorialLevel);
        runData.InitializeRun(
            levelList,
            GameCore.TutorialDB.Difficulty,
            AircraftSaveData.CreateFromAircraftData(aircraftData),
            RunData.RunModes.Tutorial,
            GameCore.Scenes.MainMenu);

        // Start the run
        TransitionManager.Instance?.SetNewScene((byte)GameCore.Scenes.GameLevel);
    }

    public void NewAdventure()
    {
        // A missing AdventureData or an empty Difficulty counts as no saved adventure, so the
        // player goes straight to aircraft selection; otherwise overwriting must be confirmed
        // first.
        if (string.IsNullOrEmpty(GameCore.CurrentPilot.AdventureData?.Difficulty))
        {
            // Block the menu navigation
            menuNavigator.enabled = false;

            GameCore.ChooseAircraftMode = GameCore.ChooseAircraftModes.Adventure;
            TransitionManager.Instance?.SetNewScene((byte)GameCore.Scenes.ChooseAircraft);
        }
        else
        {
            // Returning before navigation is disabled leaves the menu usable when there is no
            // choice panel.
            if (UIUtilityCanvas.Instance.ChoicePanel == null) { return; }

            // Block the menu navigation
            menuNavigator.enabled = false;

            UIUtilityCanvas.Instance.ChoicePanel.Display(
                1f,
                GameCore.ChoiceDictionary.OverwriteAdventureDataRequest,
                new LocalizedString[] { GameCore.ChoiceDictionary.OptionYes, GameCore.ChoiceDictionary.OptionNo });
            UIUtilityCanvas.Instance.ChoicePanel.ResponseChosen += ChoicePanel_ResponseChosen;
        }
    }

    public void LoadAdventure()
    {
        // Without a saved adventure the button does nothing and the menu stays active.
        if (string.IsNullOrEmpty(GameCore.CurrentPilot.AdventureData?.Difficulty)) { return; }

        // Block the menu navigation
        menuNavigator.enabled = false;

        TransitionManager.Instance?.SetNewScene((byte)GameCore.Scenes.AdventureMap);
    }

    void ChoicePanel_ResponseChosen(int response)
    {
        // Yes leads to aircraft selection in Adventure mode, and the old data stays until
        // StartAdventure replaces it.
        UIUtilityCanvas.Instance.ChoicePanel.ResponseChosen -= ChoicePanel_ResponseChosen;
        if (response == 0) // Yes
        {
            GameCore.ChooseAircraftMode = GameCore.ChooseAircraftModes.Adventure;
            TransitionManager.Instance?.SetNewScene((byte)GameCore.Scenes.ChooseAircraft);
        }
        else // No
        {
            menuNavigator.enabled = true;
        }
    }

    public void ArcadeMode()
    {
        // Block the menu navigation
        menuNavigator.enabled = false;

        GameCore.ChooseAircraftMode = GameCore.ChooseAircraftModes.Arcade;
        TransitionManager.Instance?.SetNewScene((byte)GameCore.Scenes.ChooseAircraft);
    }

    public void ArcadeRanking()
    {
        // Block the menu navigation
        menuNavigator.enabled = false;

        TransitionManager.Instance?.SetNewScene((byte)GameCore.Scenes.ArcadeRanking);
    }

    public void ChangePilot()
    {
        // Block the menu navigation
        menuNavigator.enabled = false;

        TransitionManager.Instance?.SetNewScene((byte)GameCore.Scenes.PilotMenu);
    }

    public void OpenOptions()
    {
        // Block the menu navigation
        menuNavigator.enabled = false;

        // The cancel handler is attached only after the panel finishes opening, so
        // PlayerCanceledOptions cannot run before the panel is open.
        StartCoroutine(UIUtilityCanvas.Instance.OptionsPanel.OpenAsync(delegate {
            UIUtilityCanvas.Instance.OptionsPanel.PlayerCanceled += PlayerCanceledOptions;
        }));
    }

    void PlayerCanceledOptions()
    {
        UIUtilityCanvas.Instance.OptionsPanel.PlayerCanceled -= PlayerCanceledOptions;
        AudioManager.Instance?.PlaySFX(AudioManager.Instance.CancelSFX);
        UIUtilityCanvas.Instance.PromptPanel.Clear();
        // Navigation comes back only after the panel has finished closing.
        StartCoroutine(UIUtilityCanvas.Instance.OptionsPanel.CloseAsync(delegate {
            menuNavigator.enabled = true;
        }));
    }

    public void Exit()
    {
        // Block the menu navigation and the whole game
        menuNavigator.enabled = false;

        // Exit the game
        StartCoroutine(GameCore.CloseGame());
    }
}

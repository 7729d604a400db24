/*
 * Runs the adventure map scene. It turns a rotating canvas and moves the camera onto the pilot's
 * saved area and stage, then enters one of three flows before the player can move. On a first
 * visit it plays a chain of help messages. After a returning adventure run it copies part levels
 * back from the run, grants stage rewards and shows reward panels. Otherwise it opens navigation
 * at once. Each flow ends in AllowPlayerNavigation, which subscribes Move, Confirm and Cancel
 * handlers on the shared menu input. Confirm, Pause and OnDestroy remove them, and Resume and
 * CancelSelection add them again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public class AdventureMapHandler : MonoBehaviour
{
    #region INSPECTOR
    /// <summary>
    /// Turned on its z axis by 72 degrees per area, both in Start and in RotateMap, so each area
    /// step is a fifth of a full turn.
    /// </summary>
    [Header("[Canvas]")]
    [SerializeField] private Canvas canvas;

    /// <summary>
    /// Only the camera's x and y follow the stage icons; its own z is carried into every new
    /// position, so its depth never changes.
    /// </summary>
    [Header("[Camera]")]
    [SerializeField] private Camera mainCamera;

    [Header("[Screen Elements]")]
    [SerializeField] private UIAdventurePlayerInfo playerInfo;
    [SerializeField] private AdventureDirectionPrompt directionPrompt;
    [SerializeField] private UIRewardPanel rewardPanel;
    [SerializeField] private RewardReportHandler rewardReportPanel;
    [SerializeField] private InfoPanelHandler infoPanel;
    [SerializeField] private MenuNavigator pausePanel;
    [SerializeField] private MenuNavigator difficultyMenu;

    [Header("[Map Objects]")]
    [SerializeField] private StageIconList[] stages;

    [Header("[Other Modifiers]")]
    [SerializeField] private float moveTime;

    [Header("Localized Texts")]
    [SerializeField] private LocalizedString[] eventHelpMsgs_Intro;
    [SerializeField] private LocalizedString[] eventHelpMsgs_Adventure;
    [SerializeField] private LocalizedString[] eventHelpMsgs_Demo;
    #endregion

    /// <summary>
    /// Right turns the canvas by -72 degrees on z, and Left turns it by +72.
    /// </summary>
    enum RotationDirection
    {
        Right,
        Left
    }

    /// <summary>
    /// Read from the current pilot in Awake. The movement handlers change its area and stage
    /// indices, and EvaluateRewards changes its score, stage statuses, inventory and aircraft list.
    /// </summary>
    private AdventureData data;
    /// <summary>
    /// Filled in grant order by EvaluateRewards. Unused slots stay null, and the field itself stays
    /// null when no run was evaluated.
    /// </summary>
    private StageReward[] rewards;
    /// <summary>
    /// Set when a part reward panel opens and cleared by CloseRewardPanel. DisplayRewardsPreview
    /// polls it every frame.
    /// </summary>
    private bool rewardPanelIsOpen;

    /// <summary>
    /// Only logs when the difficulty is missing. Confirm later refuses to start a stage whose
    /// difficulty ID is not found.
    /// </summary>
    private void Awake()
    {
        data = GameCore.CurrentPilot.AdventureData;

        if (string.IsNullOrEmpty(data.Difficulty))
        {
            Debug.Log("LOADING WITH NULL DIFFICULTY");
        }
    }

    private void Start()
    {
        #region Prepare the map            
        // With AreaIndex 2 the canvas starts at -144 degrees, the same angle two Right steps of
        // RotateMap would reach from zero.
        Vector3 angle = new Vector3(0, 0, -(72 * data.AreaIndex));
        canvas.transform.Rotate(angle);
        Vector3 newPos = stages[data.AreaIndex].List[data.StageIndex].transform.position + new Vector3(0, 0, mainCamera.transform.position.z);
        mainCamera.transform.position = newPos;
        #endregion

        // The help check comes first. On a first visit the run branch below is not reached, so a
        // pending run result is not evaluated on that visit and its IsValid flag is left set.
        if (!GameCore.CurrentPilot.CheckKey(GameCore.PilotEventKeyHelpAdventure))
        {
            StartCoroutine(AdventureHelp());
        }
        else if (GameCore.CurrentRunData.IsValid && GameCore.CurrentRunData.RunMode == RunData.RunModes.Adventure)
        {
            // Writes the levels the selected aircraft's parts reached during the run back onto the
            // matching inventory entries. A part with no inventory entry is skipped.
            int index = data.SelectedAircraft;
            InventoryItemData bodyInfo = data.InventoryItems.Find(x => x.AircraftPartID == data.Aircrafts[index].BodyID);
            InventoryItemData wingsInfo = data.InventoryItems.Find(x => x.AircraftPartID == data.Aircrafts[index].WingsID);
            InventoryItemData primWpnInfo = data.InventoryItems.Find(x => x.AircraftPartID == data.Aircrafts[index].PrimWpnID);
            InventoryItemData secWpnInfo = data.InventoryItems.Find(x => x.AircraftPartID == data.Aircrafts[index].SecWpnID);
            InventoryItemData shieldInfo = data.InventoryItems.Find(x => x.AircraftPartID == data.Aircrafts[index].ShieldID);
            InventoryItemData specActInfo = data.InventoryItems.Find(x => x.AircraftPartID == data.Aircrafts[index].SpecialActionID);

            if (bodyInfo != null)
            {
                bodyInfo.Level = GameCore.CurrentRunData.PlayerAircraft.BodyLevel;
            }

            if (wingsInfo != null)
            {
                wingsInfo.Level = GameCore.CurrentRunData.PlayerAircraft.WingsLevel;
            }

            if (primWpnInfo != null)
            {
                primWpnInfo.Level = GameCore.CurrentRunData.PlayerAircraft.PrimWpnLevel;
            }

            if (secWpnInfo != null)
            {
                secWpnInfo.Level = GameCore.CurrentRunData.PlayerAircraft.SecWpnLevel;
            }

            if (shieldInfo != null)
            {
                shieldInfo.Level = GameCore.CurrentRunData.PlayerAircraft.ShieldLevel;
            }

            if (specActInfo != null)
            {
                specActInfo.Level = GameCore.CurrentRunData.PlayerAircraft.SpecialActionLevel;
            }

            EvaluateRewards();
            // Cleared after evaluation, so a later Start in this scene takes the plain navigation
            // branch instead of granting the same run again.
            GameCore.CurrentRunData.IsValid = false;
        }
        else
        {
            AllowPlayerNavigation();
        }
    }


    #region HELP MESSAGE
    /// <summary>
    /// Waits 1.5 seconds, then starts a chain that is driven by panel events. Each handler removes
    /// itself before the next step subscribes, so a later panel close does not replay an earlier
    /// step.
    /// </summary>
    protected IEnumerator AdventureHelp()
    {
        yield return new WaitForSeconds(1.5f);
        UIUtilityCanvas.Instance.MessagePanel.Display(GameCore.SorakuAvatar.Icon, "Soraku", eventHelpMsgs_Intro);
        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed += EventHelpMessage1PanelClosed;
    }

    private void EventHelpMessage1PanelClosed()
    {
        // Removed before the next panel opens; otherwise closing any later message would show the
        // choice again.
        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed -= EventHelpMessage1PanelClosed;
        Help();
    }

    private void Help()
    {
        // The order of the options sets the response index: 0 is the first option, which
        // HelpResponseChosen treats as a request for the full help.
        UIUtilityCanvas.Instance.ChoicePanel.Display(1, GameCore.ChoiceDictionary.AdventureHelpRequest, new LocalizedString[]
        {
            GameCore.ChoiceDictionary.OptionYes,
            GameCore.ChoiceDictionary.OptionNo
        });
        UIUtilityCanvas.Instance.ChoicePanel.ResponseChosen += HelpResponseChosen;
    }

    private void HelpResponseChosen(int response)
    {
        UIUtilityCanvas.Instance.ChoicePanel.ResponseChosen -= HelpResponseChosen;

        // The key is set and saved whichever answer is chosen, so the help chain does not start
        // again on the next visit.
        if (!GameCore.CurrentPilot.CheckKey(GameCore.PilotEventKeyHelpAdventure))
        {
            GameCore.CurrentPilot.EventKeys[GameCore.PilotEventKeyHelpAdventure] = true;
            PilotDataList.Update(GameCore.CurrentPilot);
        }

        if (response == 0)
        {
            Help_Adventure();
        }
        else
        {
            AllowPlayerNavigation();
        }
    }

    private void Help_Adventure()
    {
        // Closing this page shows the demo page, and closing that page calls Help_End.
        UIUtilityCanvas.Instance.MessagePanel.Display(GameCore.SorakuAvatar.Icon, "Soraku", eventHelpMsgs_Adventure);
        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed += Help_Demo;
    }

    private void Help_Demo()
    {
        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed -= Help_Demo;
        UIUtilityCanvas.Instance.MessagePanel.Display(GameCore.SorakuAvatar.Icon, "Soraku", eventHelpMsgs_Demo);
        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed += Help_End;
    }

    private void Help_End()
    {
        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed -= Help_End;
        AllowPlayerNavigation();
    }
    #endregion

    #region REWARDS
    private void EvaluateRewards()
    {
        // The saved indices pick the stage whose rewards are checked against this run's score.
        StageIcon icon = stages[data.AreaIndex].List[data.StageIndex];
        LevelStats stage = icon.Stage;
        int previousBestScore = data.StageStatuses.Find(x => x.StageID == stage.StageID).MaxScore;
        // The best score never drops. For example, an old best of 4000 and a run score of 2500
        // keep 4000.
        int newBestScore = Mathf.Max(previousBestScore, (int)GameCore.CurrentRunData.CumulativeScore);

        string previousRank = "-";
        string newRank = "-";

        int previousTotalScore = data.Score;

        // The run's available score is scaled by the difficulty's conversion rate and rounded to
        // an int. For example, 1000 at a rate of 0.25 adds 250 to the pilot's total.
        int newTotalScore = previousTotalScore + 
                            Mathf.RoundToInt(GameCore.CurrentRunData.AvailableScore * GameCore.CurrentRunData.Difficulty.ScoreConversionRate);

        int rewardsCounter = 0;
        // Four slots, filled in the order rewards are granted. Empty slots reach the report panel
        // as null and are skipped by DisplayRewardsPreview.
        rewards = new StageReward[4];

        // Rewards are read in their list order, and the rank of the last reward the old best score
        // passed becomes the previous rank. A reward is granted only when the old best is at most
        // its minimum and the new best is above it, so each reward is granted once across all
        // runs. Example: with minimums 1000 and 5000, an old best of 3000 and a new best of 6000,
        // the previous rank comes from the first reward, the new rank from the second, and only
        // the second reward is granted.
        foreach (StageReward reward in stage.Rewards)
        {
            if (previousBestScore > reward.MinimumScore)
            {
                previousRank = reward.Rank.Rank;
                newRank = previousRank;
            }

            if (previousBestScore <= reward.MinimumScore && newBestScore > reward.MinimumScore)
            {
                newRank = reward.Rank.Rank;
                rewards[rewardsCounter] = reward;
                rewardsCounter++;

                //Aircraft Parts
                if (reward.AircraftPart != null 
                    && data.InventoryItems.Find(x => x.AircraftPartID == reward.AircraftPart.ID) == null)
                {
                    data.InventoryItems.Add(new InventoryItemData(reward.AircraftPart.ID));
                }

                //Unlocked Stages
                if (reward.Stage != null)
                {
                    // Unlocks the stage's saved status, then refreshes every icon that shows that
                    // stage, so the map reflects the unlock without a reload.
                    data.StageStatuses.Find(x => x.StageID == reward.Stage.StageID).Unlocked = true;
                    
                    foreach (StageIconList list in stages)
                    {
                        foreach (StageIcon icon2 in list.List)
                        {
                            if (icon2.Stage.StageID == reward.Stage.StageID)
                            {
                                icon2.Refresh();
                            }
                        }
                    }
                }

                //Aircraft Slots
                if (reward.AircraftSlot > 0)
                {
                    // Each granted slot adds one null entry to the aircraft list, an empty slot
                    // with no build in it.
                    for (int i = 0; i < reward.AircraftSlot; i++)
                    {
                        data.Aircrafts.Add(null);
                    }
                }

                //Score Bonus
                if (reward.Score > 0)
                {
                    // This bonus is added on top of the converted run score, so the report's new
                    // total includes it.
                    newTotalScore += reward.Score;
                }
            }
        }

        // Written after the loop, so the saved total includes every score bonus granted above.
        data.Score = newTotalScore;
        playerInfo.Refresh();

        // The new best is saved only after the loop, because the loop has to compare each reward
        // against the old best.
        data.StageStatuses.Find(x => x.StageID == stage.StageID).MaxScore = newBestScore;
        stages[data.AreaIndex].List[data.StageIndex].Refresh();

        // The updated pilot is saved before the report opens, so the grants persist even if the
        // scene is left early.
        PilotDataList.Update(GameCore.CurrentPilot);

        rewardReportPanel.FillData(previousBestScore,
                                   newBestScore,
                                   previousRank,
                                   newRank,
                                   previousTotalScore,
                                   newTotalScore,
                                   rewards[0],
                                   rewards[1],
                                   rewards[2],
                                   rewards[3]);
        // Menu input is enabled so that either Confirm or Cancel closes the report.
        rewardReportPanel.Open();
        GameCore.PlayerInput.Menu.Enable();

        GameCore.PlayerInput.Menu.Confirm.performed += CloseRewardReportPanel;
        GameCore.PlayerInput.Menu.Cancel.performed += CloseRewardReportPanel;
    }

    private void CloseRewardReportPanel(InputAction.CallbackContext obj)
    {
        // Both subscriptions are removed on the first press, so a second press cannot start
        // another preview.
        GameCore.PlayerInput.Menu.Confirm.performed -= CloseRewardReportPanel;
        GameCore.PlayerInput.Menu.Cancel.performed -= CloseRewardReportPanel;

        StartCoroutine(DisplayRewardsPreview());
    }

    private IEnumerator DisplayRewardsPreview()
    {
        // Waits for the report panel to finish closing before any reward panel appears.
        yield return StartCoroutine(rewardReportPanel.CloseAsync());

        if (rewards != null)
        {
            foreach (StageReward reward in rewards)
            {
                // The null check skips empty slots and rewards without a part. Stage, slot and
                // score rewards get no panel here.
                if (reward?.AircraftPart != null)
                {
                    rewardPanel.FillData(reward.AircraftPart);
                    rewardPanel.Open();
                    rewardPanelIsOpen = true;
                    // Presses during this half second in real time are not heard, because the
                    // close handlers are subscribed only afterwards. Real time means the wait is
                    // not affected by the time scale.
                    yield return new WaitForSecondsRealtime(0.5f);

                    GameCore.PlayerInput.Menu.Confirm.performed += CloseRewardPanel;
                    GameCore.PlayerInput.Menu.Cancel.performed += CloseRewardPanel;

                    // Polls each frame until CloseRewardPanel clears the flag, then closes this
                    // panel before the next reward is shown.
                    while (rewardPanelIsOpen)
                    {
                        yield return null;
                    }

                    yield return StartCoroutine(rewardPanel.CloseAsync());
                }
            }
        }

        
        // Reached whether or not any part was shown, so navigation always opens after the preview.
        AllowPlayerNavigation();
    }

    private void CloseRewardPanel(InputAction.CallbackContext obj)
    {
        GameCore.PlayerInput.Menu.Confirm.performed -= CloseRewardPanel;
        GameCore.PlayerInput.Menu.Cancel.performed -= CloseRewardPanel;
        rewardPanelIsOpen = false;
    }
    #endregion
    
    #region PLAYER CONTROLS
    /// <summary>
    /// Fills the info panel with the current stage. Only when the panel has finished opening does
    /// it show directions, enable input, subscribe the three handlers and add the button prompts.
    /// </summary>
    private void AllowPlayerNavigation()
    {
        LevelStats newStage = stages[data.AreaIndex].List[data.StageIndex].Stage;
        infoPanel.FillData(newStage);

        StartCoroutine(infoPanel.OpenAsync(() =>
        {
            directionPrompt.DisplayDirections(data, stages);
            directionPrompt.Open();
            GameCore.PlayerInput.Menu.Enable();
            GameCore.PlayerInput.Menu.Move.performed += MoveInMenu;
            GameCore.PlayerInput.Menu.Confirm.performed += Confirm;
            GameCore.PlayerInput.Menu.Cancel.performed += Pause;

            UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Cancel,
                                                           LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_OpenMenu"),
                                                           GameCore.Restrictions.None);
            UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Confirm,
                                                           LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Select"),
                                                           GameCore.Restrictions.None);
            UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Move,
                                                           LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_ChooseStage"),
                                                           GameCore.Restrictions.Vertical);            
        }));
    }

    /// <summary>
    /// Callers have already updated the indices, so stageNode is the destination. Input stays
    /// disabled and the direction prompt hidden for the whole move, so a second move cannot start
    /// mid-pan.
    /// </summary>
    private IEnumerator MoveCamera(RotationDirection? direction = null)
    {
        StageIcon stageNode = stages[data.AreaIndex].List[data.StageIndex];
        Vector3 currPosition = mainCamera.transform.position;
        Vector3 offset = new Vector3(0, 0, mainCamera.transform.position.z);
        float time = 0;

        GameCore.PlayerInput.Menu.Disable();
        directionPrompt.gameObject.SetActive(false);

        // The pan does not start until the info panel has finished closing.
        yield return infoPanel.CloseAsync();

        if (direction != null)
        {
            // Started without waiting, so the rotation runs alongside the pan over the same
            // moveTime.
            StartCoroutine(RotateMap((RotationDirection)direction));
        }       

        while (time < moveTime)
        {
            time += Time.deltaTime;
            // The start position is captured once and t is time / moveTime. With moveTime 0.5, a
            // frame at 0.1 seconds puts the camera a fifth of the way. The last frame can push t
            // past 1, and Vector3.Lerp clamps it, so the camera ends exactly on the icon.
            mainCamera.transform.position = Vector3.Lerp(currPosition,
                                                         stageNode.transform.position + offset,
                                                         time / moveTime);
            yield return null;
        }

        // The info panel and direction prompt are rebuilt from the new indices before input is
        // enabled again.
        infoPanel.FillData(stageNode.Stage);
        infoPanel.Open();

        directionPrompt.DisplayDirections(data, stages);
        directionPrompt.gameObject.SetActive(true);

        GameCore.PlayerInput.Menu.Enable();
    }

    private IEnumerator RotateMap(RotationDirection direction)
    {
        float angle = 72;
        Quaternion currRotation = canvas.transform.rotation;
        // The target is the current rotation plus or minus 72 degrees on z, so steps add up.
        // Quaternion.Slerp clamps t, so the final frame lands exactly on the target.
        Quaternion target = Quaternion.Euler(currRotation.eulerAngles.x, currRotation.eulerAngles.y, currRotation.eulerAngles.z + (direction == RotationDirection.Right ? -angle : angle));
        float time = 0;

        while (time < moveTime)
        {
            time += Time.deltaTime;
            canvas.transform.rotation = Quaternion.Slerp(currRotation,
                                                         target,
                                                         time / moveTime);
            yield return null;
        }
    }

    private void MoveInMenu(InputAction.CallbackContext obj)
    {
        Vector2 direction = obj.ReadValue<Vector2>();

        // The 0.5 threshold acts as a dead zone. The vertical axis moves between the stages of the
        // area and is read first; the horizontal axis changes area.
        if (direction.y > 0.5f)
        {
            MoveUp();
        }
        else if (direction.y < -0.5f)
        {
            MoveDown();
        }
        else if (direction.x > 0.5f)
        {
            MoveRight();
        }
        else if (direction.x < -0.5f)
        {
            MoveLeft();
        }
    }

    /// <summary>
    /// Moves one stage forward within the same area, only when that stage exists and is unlocked.
    /// There is no wrap at the end of an area; a refused move plays the cancel sound.
    /// </summary>
    private void MoveUp()
    {
        if (data.StageIndex < stages[data.AreaIndex].List.Length - 1
            && stages[data.AreaIndex].List[data.StageIndex + 1].IsUnlocked)
        {
            data.StageIndex++;
            StartCoroutine(MoveCamera());
            AudioManager.Instance?.PlaySFX(AudioManager.Instance.NavigationSFX);
        }
        else
        {
            AudioManager.Instance?.PlaySFX(AudioManager.Instance.CancelSFX);
        }
    }

    private void MoveDown()
    {
        // Same rule downward: no move below index 0 or onto a locked stage.
        if (data.StageIndex > 0
            && stages[data.AreaIndex].List[data.StageIndex - 1].IsUnlocked)
        {
            data.StageIndex--;
            StartCoroutine(MoveCamera());
            AudioManager.Instance?.PlaySFX(AudioManager.Instance.NavigationSFX);
        }
        else
        {
            AudioManager.Instance?.PlaySFX(AudioManager.Instance.CancelSFX);
        }
    }

    /// <summary>
    /// Wraps from the last area to area 0. The stage index is kept, but it is clamped to the last
    /// stage of the new area. For example, index 4 moving into an area of three stages becomes 2.
    /// Only that one target stage is checked for an unlock.
    /// </summary>
    private void MoveRight()
    {
        int newArea = data.AreaIndex;
        int newNode = data.StageIndex;

        if (data.AreaIndex == stages.Length - 1)
        {
            newArea = 0;
        }
        else
        {
            newArea++;
        }

        if (data.StageIndex >= stages[newArea].List.Length)
        {
            newNode = stages[newArea].List.Length - 1;
        }
        
        if (stages[newArea].List[newNode].IsUnlocked)
        {
            data.AreaIndex = newArea;
            data.StageIndex = newNode;
            StartCoroutine(MoveCamera(RotationDirection.Right));
            AudioManager.Instance?.PlaySFX(AudioManager.Instance.NavigationSFX);
        }
        else
        {
            AudioManager.Instance?.PlaySFX(AudioManager.Instance.CancelSFX);
        }
    }

    /// <summary>
    /// Mirror of MoveRight: area 0 wraps to the last area, the index is clamped the same way, and
    /// the map turns the other way.
    /// </summary>
    private void MoveLeft()
    {
        int newArea = data.AreaIndex;
        int newNode = data.StageIndex;

        if (data.AreaIndex == 0)
        {
            newArea = stages.Length - 1;
        }
        else
        {
            newArea--;
        }

        if (data.StageIndex >= stages[newArea].List.Length)
        {
            newNode = stages[newArea].List.Length - 1;
        }

        if (stages[newArea].List[newNode].IsUnlocked)
        {
            data.AreaIndex = newArea;
            data.StageIndex = newNode;
            StartCoroutine(MoveCamera(RotationDirection.Left));
            AudioManager.Instance?.PlaySFX(AudioManager.Instance.NavigationSFX);
        }
        else
        {
            AudioManager.Instance?.PlaySFX(AudioManager.Instance.CancelSFX);
        }
    }
    #endregion

    /// <summary>
    /// Finds the saved difficulty by ID. When it is found, the map handlers and prompts are removed
    /// before the stage starts. Otherwise the player stays on the map with the handlers still
    /// subscribed.
    /// </summary>
    private void Confirm(InputAction.CallbackContext obj)
    {
        GameDifficulty difficulty = GameCore.GameDifficultiesDB.List.Find(x => x.ID == GameCore.CurrentPilot.AdventureData.Difficulty);

        if (difficulty != null)
        {
            GameCore.PlayerInput.Menu.Move.performed -= MoveInMenu;
            GameCore.PlayerInput.Menu.Confirm.performed -= Confirm;
            GameCore.PlayerInput.Menu.Cancel.performed -= Pause;

            UIUtilityCanvas.Instance.PromptPanel.Clear();

            StartStage(difficulty);
        }
        else
        {
            Debug.Log("Difficulty ID: " + GameCore.CurrentPilot.AdventureData.Difficulty + " not valid");
        }
    }

    /// <summary>
    /// Builds a run over a one-stage list from the selected aircraft and its parts' inventory
    /// levels. Body, wings and primary weapon entries are used directly. Secondary weapon, shield
    /// and special action may have no entry, and then they get a null ID and level 0.
    /// </summary>
    public void StartStage(GameDifficulty difficulty)
    {
        AircraftBuildData shipData = GameCore.CurrentPilot.AdventureData.Aircrafts[data.SelectedAircraft];
        InventoryItemData bodyInfo = GameCore.CurrentPilot.AdventureData.InventoryItems.Find(x => x.AircraftPartID == shipData.BodyID);
        InventoryItemData wingsInfo = GameCore.CurrentPilot.AdventureData.InventoryItems.Find(x => x.AircraftPartID == shipData.WingsID);
        InventoryItemData primWpnInfo = GameCore.CurrentPilot.AdventureData.InventoryItems.Find(x => x.AircraftPartID == shipData.PrimWpnID);
        InventoryItemData secWpnInfo = GameCore.CurrentPilot.AdventureData.InventoryItems.Find(x => x.AircraftPartID == (shipData.SecWpnID ?? ""));
        InventoryItemData shieldInfo = GameCore.CurrentPilot.AdventureData.InventoryItems.Find(x => x.AircraftPartID == (shipData.ShieldID ?? ""));
        InventoryItemData specActInfo = GameCore.CurrentPilot.AdventureData.InventoryItems.Find(x => x.AircraftPartID == (shipData.SpecialActionID ?? ""));

        RunData runData = GameCore.CurrentRunData;

        List<LevelStats> levels = new List<LevelStats>();
        levels.Add(stages[data.AreaIndex].List[data.StageIndex].Stage);
        runData.InitializeRun(levels,
                              difficulty,
                              new AircraftSaveData()
                              {
                                  AircraftName = shipData.Name,

                                  BodyID = bodyInfo.AircraftPartID,
                                  BodyLevel = bodyInfo.Level,

                                  WingsID = wingsInfo.AircraftPartID,
                                  WingsLevel = wingsInfo.Level,

                                  PrimWpnID = primWpnInfo.AircraftPartID,
                                  PrimWpnLevel = primWpnInfo.Level,

                                  SecWpnID = secWpnInfo != null ? secWpnInfo.AircraftPartID : null,
                                  SecWpnLevel = secWpnInfo != null ? secWpnInfo.Level : 0,

                                  ShieldID = shieldInfo != null ? shieldInfo.AircraftPartID : null,
                                  ShieldLevel = shieldInfo != null ? shieldInfo.Level : 0,

                                  SpecialActionID = specActInfo != null ? specActInfo.AircraftPartID : null,
                                  SpecialActionLevel = specActInfo != null ? specActInfo.Level : 0
                              },
                              RunData.RunModes.Adventure,
                              GameCore.Scenes.AdventureMap);
        // Does nothing when no TransitionManager instance exists.
        TransitionManager.Instance?.SetNewScene((int)GameCore.Scenes.GameLevel);
    }

    /// <summary>
    /// Hides the difficulty menu and restores the map handlers and prompts. This includes a
    /// horizontal-only prompt for changing area alongside the vertical stage prompt.
    /// </summary>
    public void CancelSelection()
    {
        difficultyMenu.enabled = false;
        difficultyMenu.gameObject.SetActive(false);
        GameCore.PlayerInput.Menu.Move.performed += MoveInMenu;
        GameCore.PlayerInput.Menu.Confirm.performed += Confirm;
        GameCore.PlayerInput.Menu.Cancel.performed += Pause;

        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Cancel,
                                                       LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_OpenMenu"),
                                                       GameCore.Restrictions.None);
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Confirm,
                                                       LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Select"),
                                                       GameCore.Restrictions.None);
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Move,
                                                       LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_ChooseStage"),
                                                       GameCore.Restrictions.Vertical);
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Move,
                                                       LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_ChangeArea"),
                                                       GameCore.Restrictions.Horizontal);
    }

    /// <summary>
    /// Removes the map handlers so navigation stops while the pause panel is shown. Resume adds
    /// them back.
    /// </summary>
    private void Pause(InputAction.CallbackContext obj)
    {
        GameCore.PlayerInput.Menu.Move.performed -= MoveInMenu;
        GameCore.PlayerInput.Menu.Confirm.performed -= Confirm;
        GameCore.PlayerInput.Menu.Cancel.performed -= Pause;

        UIUtilityCanvas.Instance.PromptPanel.Clear();

        pausePanel.gameObject.SetActive(true);
        pausePanel.enabled = true;
    }

    public void Resume()
    {
        pausePanel.enabled = false;
        pausePanel.gameObject.SetActive(false);

        // Added once per call. Pause removed them, so a resume that follows a pause leaves exactly
        // one subscription of each.
        GameCore.PlayerInput.Menu.Move.performed += MoveInMenu;
        GameCore.PlayerInput.Menu.Confirm.performed += Confirm;
        GameCore.PlayerInput.Menu.Cancel.performed += Pause;

        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Cancel,
                                                       LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_OpenMenu"),
                                                       GameCore.Restrictions.None);
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Confirm,
                                                       LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Select"),
                                                       GameCore.Restrictions.None);
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Move,
                                                       LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_ChooseStage"),
                                                       GameCore.Restrictions.Vertical);
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(GameCore.PlayerInput.Menu.Move,
                                                       LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_ChangeArea"),
                                                       GameCore.Restrictions.Horizontal);
    }

    /// <summary>
    /// The map handlers are still removed from the pause, so nothing on the map reacts during the
    /// scene change.
    /// </summary>
    public void Workshop()
    {
        pausePanel.enabled = false;
        pausePanel.gameObject.SetActive(false);
        TransitionManager.Instance?.SetNewScene((int)GameCore.Scenes.Workshop);
    }

    public void Inventory()
    {
        pausePanel.enabled = false;
        pausePanel.gameObject.SetActive(false);
        TransitionManager.Instance?.SetNewScene((int)GameCore.Scenes.Inventory);
    }

    public void GoToMain()
    {
        pausePanel.enabled = false;
        pausePanel.gameObject.SetActive(false);
        pausePanel.gameObject.SetActive(false);
        // Saves the pilot and clears the run flag before leaving, so a stored run is not treated
        // as pending when this map next starts.
        PilotDataList.Update(GameCore.CurrentPilot);

        GameCore.CurrentRunData.IsValid = false;
        
        TransitionManager.Instance?.SetNewScene((int)GameCore.Scenes.MainMenu);
    }

    public void Exit()
    {
        pausePanel.enabled = false;
        pausePanel.gameObject.SetActive(false);
        // The pilot is saved before the close coroutine begins.
        PilotDataList.Update(GameCore.CurrentPilot);
        StartCoroutine(GameCore.CloseGame());
    }

    /// <summary>
    /// GameCore.PlayerInput is reached statically, so without these removals its events would keep
    /// calling handlers on this destroyed object. Removing a handler that is not subscribed does
    /// nothing, so this is harmless after Pause or Confirm.
    /// </summary>
    private void OnDestroy()
    {
        StopAllCoroutines();
        GameCore.PlayerInput.Menu.Move.performed -= MoveInMenu;
        GameCore.PlayerInput.Menu.Confirm.performed -= Confirm;
        GameCore.PlayerInput.Menu.Cancel.performed -= Pause;
    }
}

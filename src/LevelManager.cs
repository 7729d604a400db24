/*
 * Runs one stage of a run from load to exit. Awake resets shared GameCore state and starts
 * Initialization, which moves the camera, builds and flies in the player aircraft, enables
 * controls and then starts ManageStage. ManageStage plays each wave in turn through the recursive
 * ManageEvent coroutine, which reports completion through shared lists of bool flags, and starts
 * LevelCompleted once no enemies or TriggerableObjects remain. Player death leads to a continue
 * countdown or to game over; both game over and completion go through FinalScoreAnimation and end
 * on the pause panel, from which the public methods Resume, NextLevel, Restart, GoToMain and Exit
 * continue or leave the stage. Panels freeze the game by setting Time.timeScale to 0 and swapping
 * the Level input actions for the Menu map, so timed UI code counts unscaled time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using TMPro;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Current phase of the stage; PlayerDead reads it to ignore deaths outside GameRunning, and
    /// FinalScoreAnimation and SaveCurrentRecord read it to tell a completed stage from a game
    /// over.
    /// </summary>
    public GameCore.StageStates StageState { get; private set; }

    [SerializeField] private Transform playerStartPosition;
    [SerializeField] private CameraControl cameraControl;
    [SerializeField] private GameObject pausePanel;
    [SerializeField] private GameObject continuePanel;
    [SerializeField] private TextMeshProUGUI continueTimerText;
    [SerializeField] private GameObject gameOverPanel;
    [SerializeField] private GameObject levelCompletedPanel;
    [SerializeField] private GameObject finalScorePanel;
    [SerializeField] private TextMeshProUGUI creditsText;
    [SerializeField] private TextMeshProUGUI levelScoreText;
    /// <summary>
    /// Despite its name, FinalScoreAnimation writes the elapsed play time into this label.
    /// </summary>
    [SerializeField] private TextMeshProUGUI diffMultiplierText;
    [SerializeField] private TextMeshProUGUI healthLeftText;
    [SerializeField] private TextMeshProUGUI creditsUsedText;
    [SerializeField] private TextMeshProUGUI noDmgBonusText;
    [SerializeField] private TextMeshProUGUI noRetryBonusText;
    [SerializeField] private TextMeshProUGUI finalScoreText;
    [SerializeField] private TextMeshProUGUI runScoreText;
    /// <summary>
    /// Rank images; FinalScoreAnimation fades in at most one of them.
    /// </summary>
    [SerializeField] private Image rankSImage, rankAImage, rankBImage, rankCImage;
    [SerializeField] private Image targetImage;
    [SerializeField] private UIStagePowerUpManager powerUpPanel;
    [SerializeField] private MessagePanelManager messagePanelManager;
    /// <summary>
    /// Scaled seconds DisplayPlayerDefeat waits after the player dies before opening the continue
    /// or game over panel.
    /// </summary>
    [SerializeField] private float playerDefeatWaitTime;
    /// <summary>
    /// Seconds for the opening camera and environment transition; Initialization waits this long
    /// before creating the player.
    /// </summary>
    [SerializeField] private float cameraTransitionTime;

    private PlayerInputHandler playerControl;
    private Aircraft playerAircraft;
    private Health playerHealth;
    private AircraftBody playerBody;
    /// <summary>
    /// Stage definition for the current run: waves, environment, speeds, bonuses and rewards.
    /// </summary>
    private LevelStats level;
    /// <summary>
    /// Total health lost by the player this stage, summed by PlayerHealthAltered; any value above
    /// zero removes the no-damage bonus.
    /// </summary>
    private float damageTaken;
    /// <summary>
    /// Set by the Menu Cancel action during the continue countdown to end the current second early;
    /// ContinueAnimation clears it once used.
    /// </summary>
    private bool cancelContinue;
    /// <summary>
    /// Set by Menu Confirm while the score panel animates, so the remaining fields and the rank
    /// appear at once.
    /// </summary>
    private bool skipScoreAnimation;
    /// <summary>
    /// Raised by the message panel's closed event; reset before each wait on a MessagePanelClosed
    /// end condition.
    /// </summary>
    private bool messagePanelManagerClosed;
    /// <summary>
    /// Time stamp taken when the final score is computed and stored with the saved record.
    /// </summary>
    private DateTime recordDateTime;
    private DateTime startTime; //Used to calculate player performance
    /// <summary>
    /// Boxes around positions already picked by random spawning within one Spawn call; cleared at
    /// the start of each call so new random positions avoid only those.
    /// </summary>
    private List<UnityEngine.Bounds> bounds = new List<UnityEngine.Bounds>();
    /// <summary>
    /// Environment instance created in Awake; its TransformStage runs alongside each camera view
    /// change with the same duration.
    /// </summary>
    StageEnvironment stageEnvironment;
    /// <summary>
    /// State to return to when Resume closes the pause panel; written only by Pause.
    /// </summary>
    private GameCore.StageStates lastState;
    //Used to save handled controls
    private List<UnityEngine.InputSystem.InputAction> actions = new List<UnityEngine.InputSystem.InputAction>();

    /// <summary>
    /// Edge length of each box added to bounds, so a new random position must lie more than about
    /// 5.05 units from an earlier one along at least one axis.
    /// </summary>
    const float boundSize = 10.1f;

    /// <summary>
    /// Prepares shared state: loads the stage, creates its environment, resets the base speed and
    /// the instance registries, and leaves only Pause enabled while the intro runs.
    /// </summary>
    private void Awake()
    {
        StageState = GameCore.StageStates.Initialization;
        level = GameCore.CurrentRunData.GetCurrentStage();
        GameObject environment = Instantiate(level.Environment.gameObject);
        stageEnvironment = environment.GetComponent<StageEnvironment>();
        GameCore.LevelBaseSpeed = level.StartingSpeed;
        // Registries from an earlier stage are cleared here because ManageStage and the end
        // conditions treat an empty InstancedEnemies as all enemies defeated.
        GameCore.InstancedAircrafts.Clear();
        GameCore.InstancedEnemies.Clear();
        // Disabling the whole input asset and then enabling just Pause leaves movement and fire
        // off until Initialization has flown the player in.
        GameCore.PlayerInput.Disable();
        GameCore.PlayerInput.Level.Pause.Enable();
        GameCore.PlayerInput.Level.Pause.performed += Pause;
        UIUtilityCanvas.Instance.PromptPanel.Clear();
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
            GameCore.PlayerInput.Level.Pause, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Pause"),
            GameCore.Restrictions.None);

        GameCore.CurrentRunData.ResetStageValues();
        // Credits left to show are the run's remaining credits minus those used; for example 3 and
        // 1 show 2.
        creditsText.text = (GameCore.CurrentRunData.RemainingCredits - GameCore.CurrentRunData.UsedCredits).ToString();

        StartCoroutine(Initialization());
    }

    /// <summary>
    /// Opening sequence: waits half a scaled second, starts the stage music, moves camera and
    /// environment to the starting view, builds the player aircraft, flies it forward to the
    /// origin, then turns on controls and prompts and starts the waves.
    /// </summary>
    private IEnumerator Initialization()
    {
        float timer = 0;

        yield return new WaitForSeconds(0.5f);

        if (AudioManager.Instance == null)
        {
            Debug.Log("Instance is null");
        }

        if (level.BackgroundMusic != null)
        {
            // The null-conditional call skips music when no AudioManager exists, after the log
            // above has reported it.
            AudioManager.Instance?.PlayBGM(level.BackgroundMusic);
        }
        else
        {
            Debug.Log("Level BG is NULL");
        }



        // Camera and environment transitions start together with the same duration so they finish
        // in step.
        cameraControl.AlterView(level.StartingView, cameraTransitionTime);
        stageEnvironment.TransformStage(level.StartingView.SkyHeight, level.StartingView.GroundHeight, cameraTransitionTime);

        // Counts scaled time, so a pause during the intro also holds this wait.
        while (timer < cameraTransitionTime)
        {
            timer += Time.deltaTime;
            yield return null;
        }

        if (level.StartingView.DisplayTarget)
        {
            targetImage.gameObject.SetActive(true);
            GameCore.TargetVisible = true;
        }

        // The player is assembled on a new empty GameObject: the aircraft data builds the visuals,
        // then input, faction, health and collider components are added and health events are
        // hooked for damage tracking and defeat.
        GameObject playerInstance = new(GameCore.CurrentRunData.PlayerAircraft.AircraftName);
        playerInstance.transform.position = playerStartPosition.position;
        GameCore.PlayerAircraftData.GetCurrentRunAircraft();

        playerAircraft = GameCore.PlayerAircraftData.Instantiate(playerInstance);
        playerControl = playerInstance.AddComponent<PlayerInputHandler>();
        FactionSelector playerFaction = playerInstance.AddComponent<FactionSelector>();
        playerHealth = playerInstance.AddComponent<Health>();
        playerFaction.Faction = GameCore.Faction.Player;
        // These subscriptions are removed in OnDisable.
        playerHealth.HealthAltered += PlayerHealthAltered;
        playerHealth.Dead += PlayerDead;
        playerBody = playerInstance.GetComponentInChildren<AircraftBody>();
        AircraftCollider playerCollider = playerInstance.AddComponent<AircraftCollider>();
        playerCollider.Initialize();
        damageTaken = 0;

        // Registered in InstancedAircrafts but not in InstancedEnemies, so the player does not
        // hold back wave end conditions.
        GameCore.InstancedAircrafts.Add(playerAircraft);

        // The fly-in uses the animation speed multiplier and a forced forward direction, and the
        // multiplier goes back to 1 once the body reaches z = 0.
        playerAircraft.MovementSpeedMultiplier = GameCore.AircraftLevelAnimationMovementSpeedMultiplier;
        Coroutine forceForward = StartCoroutine(playerControl.ForceDirection(Vector3.forward, 10));

        // Expects the start position to lie behind the origin on z; if it starts at or past zero
        // the loop ends at once.
        while (playerBody.transform.position.z < 0)
        {
            yield return null;
        }

        StopCoroutine(forceForward);
        // Snapping removes any overshoot past z = 0 left by the last frame of forced movement.
        playerBody.transform.position = Vector3.zero;
        playerAircraft.MovementSpeedMultiplier = 1;
        // Boundary checks begin only after the fly-in has finished.
        playerControl.CheckBoundaries = true;
        cameraControl.PlayerBodyTransform = playerBody.transform;
        // The Level map is enabled as a whole and the prompt panel rebuilt to match, with
        // secondary fire and special action prompts only when the aircraft has that equipment, and
        // one shield or evasion prompt depending on whether a shield is fitted.
        GameCore.PlayerInput.Level.Enable();
        UIUtilityCanvas.Instance.PromptPanel.Clear();
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
            GameCore.PlayerInput.Level.Move, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Move"),
            GameCore.Restrictions.None);
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
            GameCore.PlayerInput.Level.PrimaryFire, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_PrimaryFire"),
            GameCore.Restrictions.None);
        if (playerAircraft.Data.SecondaryWeapon != null)
        {
            UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
                GameCore.PlayerInput.Level.SecondaryFire, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_SecondaryFire"),
                GameCore.Restrictions.None);
        }
        if(playerAircraft.Data.Shield != null)
        {
            UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
                GameCore.PlayerInput.Level.ShieldEvasion, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Shield"),
                GameCore.Restrictions.None);
        }
        else
        {
            UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
                GameCore.PlayerInput.Level.ShieldEvasion, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Evasion"),
                GameCore.Restrictions.None);
        }
        if (playerAircraft.Data.SpecialAction != null)
        {
            UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
                GameCore.PlayerInput.Level.SpecialFire, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_SpecialAction"),
                GameCore.Restrictions.None);
        }
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
            GameCore.PlayerInput.Level.ToggleAutoFire, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_AutoFire"),
            GameCore.Restrictions.None);
        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
            GameCore.PlayerInput.Level.Pause, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Pause"),
            GameCore.Restrictions.None);

        // StartCoroutine runs ManageStage up to its first yield right away, so the first event's
        // start condition and any immediate action happen before the state changes to GameRunning
        // and startTime is taken.
        StartCoroutine(ManageStage());

        StageState = GameCore.StageStates.GameRunning;

        //Start player timer counter
        startTime = DateTime.UtcNow;
    }

    /// <summary>
    /// Runs the stage's top-level waves one after another. Each wave gets a one-element flag list
    /// that its ManageEvent sets to true once the wave's action, its end condition and all nested
    /// co-waves are done; this loop polls that flag each frame. After the last wave it waits until
    /// no enemies and no TriggerableObject remain, then one more scaled second, and starts
    /// LevelCompleted.
    /// </summary>
    private IEnumerator ManageStage()
    {
        foreach (var wave in level.Waves)
        {
            // A List is used instead of a bool local because iterator methods cannot take ref
            // parameters; the child coroutine writes back through the shared list.
            List<bool> checker = new List<bool>();
            checker.Add(false);
            StartCoroutine(ManageEvent(wave, 0, checker, 0));
            while (!checker[0])
            {
                yield return null;
            }
        }

        //Wait for all enemies to be destroyed + event that require triggering
        while (GameCore.InstancedEnemies.Count > 0 ||
            FindObjectsOfType<TriggerableObject>().Length > 0)
        {
            yield return null;
        }

        yield return new WaitForSeconds(1f);

        StartCoroutine(LevelCompleted());
    }

    /// <summary>
    /// Runs one stage event and, recursively, its co-waves. Order: check the start condition,
    /// create one flag per co-wave, wait waitTime, start every co-wave with its own offset, perform
    /// this event's action, wait for its end condition, then wait until every co-wave flag is true
    /// before setting parentWaveChecker[checkerIndex]. A skipped event reports done at once, so its
    /// parent does not wait on it.
    /// </summary>
    private IEnumerator ManageEvent(StageEvent stageEvent, float waitTime, List<bool> parentWaveChecker, int checkerIndex)
    {
        List<bool> coWaveChecker = new();
        bool eventCompleted = false;

        // The start condition is checked before the delay, so a co-wave with an offset judges
        // player health at the moment its parent began, not when it would run.
        if (!EventStartConditionIsValid(stageEvent))
        {
            if (parentWaveChecker != null && checkerIndex >= 0 && checkerIndex < parentWaveChecker.Count)
            {
                parentWaveChecker[checkerIndex] = true; // Marca este wave como completado si no ocurre
            }
            yield break; // Sale sin ejecutar nada
        }


        for (int i = 0; i < stageEvent.CoWaves.Length; i++)
        {
            coWaveChecker.Add(false);
        }

        if (waitTime > 0)
        {
            yield return new WaitForSeconds(waitTime);
        }

        //Start CoWaves (CoRoutines)
        for (int i = 0; i < coWaveChecker.Count; i++)
        {
            StartCoroutine(ManageEvent(stageEvent.CoWaves[i].Wave, stageEvent.CoWaves[i].OffsetTime, coWaveChecker, i));
        }

        // Spawn events repeat the whole SpawnList EntitiesSpawnTimes times. Each entry waits its
        // own Interval before spawning, and EntitiesSpawnInterval is waited between repetitions
        // but not after the last: with 3 repetitions, two entries of interval 1 and a repetition
        // interval of 2, spawns come at 1, 2, 5, 6, 9 and 10 seconds.
        if (stageEvent.Type == StageEvent.EventType.Spawn)
        {
            for (int i = 0; i < stageEvent.EntitiesSpawnTimes; i++)
            {
                for (int j = 0; j < stageEvent.SpawnList.Length; j++)
                {
                    if (stageEvent.SpawnList[j].Interval > 0f)
                    {
                        yield return new WaitForSeconds(stageEvent.SpawnList[j].Interval);
                    }
                    Spawn(stageEvent, stageEvent.SpawnList[j]);
                }
                if (i != stageEvent.EntitiesSpawnTimes - 1)
                {
                    yield return new WaitForSeconds(stageEvent.EntitiesSpawnInterval);
                }
            }
        }
        else if (stageEvent.Type != StageEvent.EventType.UNUSED)
        {
            if (stageEvent.Type == StageEvent.EventType.ChangeView)
            {
                float timer = 0;

                if (stageEvent.WaitBeforeChange > 0)
                {
                    yield return new WaitForSeconds(stageEvent.WaitBeforeChange);
                }

                // A target the new view hides is removed before the move, and a target the new
                // view shows is turned on after it, so it does not appear mid-transition; a target
                // already visible stays visible throughout.
                if (!stageEvent.NewViewData.DisplayTarget)
                {
                    GameCore.TargetVisible = false;
                    targetImage.gameObject.SetActive(false);
                }

                cameraControl.AlterView(stageEvent.NewViewData, stageEvent.AlterViewTime);
                stageEnvironment.TransformStage(stageEvent.NewViewData.SkyHeight, stageEvent.NewViewData.GroundHeight, stageEvent.AlterViewTime);

                while (timer < stageEvent.AlterViewTime)
                {
                    timer += Time.deltaTime;
                    yield return null;
                }

                if (stageEvent.NewViewData.DisplayTarget)
                {
                    GameCore.TargetVisible = true;
                    targetImage.gameObject.SetActive(true);
                }
            }
            else if (stageEvent.Type == StageEvent.EventType.ChangeSpeed)
            {
                float timer = 0;
                // Speed is eased linearly from its value at the start, and a relative change adds
                // NewSpeed to that value. Example: base 20, NewSpeed -5 relative, ChangeSpeedTime
                // 2 gives a target of 15 and a speed of 17.5 after one second.
                float originalSpeed = GameCore.LevelBaseSpeed;
                float targetSpeed = stageEvent.NewSpeed + (stageEvent.IsNewSpeedRelative ? originalSpeed : 0);
                while (timer < stageEvent.ChangeSpeedTime)
                {
                    timer += Time.deltaTime;
                    GameCore.LevelBaseSpeed = Mathf.Lerp(originalSpeed, targetSpeed, timer / stageEvent.ChangeSpeedTime);
                    yield return null;
                }
                // Sets the exact target, and is the only change when ChangeSpeedTime is zero or
                // less and the loop does not run.
                GameCore.LevelBaseSpeed = targetSpeed;
            }
            else if (stageEvent.Type == StageEvent.EventType.DisplayMessage)
            {
                // Level actions are recorded and disabled while the message shows;
                // LoadLevelActions restores them only when this event's end condition is
                // MessagePanelClosed.
                SaveCurrentActiveLevelActions();
                // Message users other than the two handled here show nothing.
                if (stageEvent.MessageUser == StageEvent.MessageUsers.Player)
                {
                    UIUtilityCanvas.Instance.MessagePanel.Display(
                        GameCore.AvatarListDB.GetAvatarByID(GameCore.CurrentPilot.AvatarID).Icon,
                        GameCore.CurrentPilot.Name,
                        stageEvent.Messages);
                }
                else if (stageEvent.MessageUser == StageEvent.MessageUsers.Soraku)
                {
                    UIUtilityCanvas.Instance.MessagePanel.Display(
                        GameCore.SorakuAvatar.Icon,
                        "Soraku",
                        stageEvent.Messages);
                }
            }
            else if (stageEvent.Type == StageEvent.EventType.DisablePlayerInput)
            {
                // Disabling the map leaves the Pause handler subscribed; it cannot fire until
                // Pause is enabled again.
                PlayerControls.LevelActions controls;
                controls = GameCore.PlayerInput.Level;
                controls.Disable();
                UIUtilityCanvas.Instance.PromptPanel.Clear();
            }
            else if (stageEvent.Type == StageEvent.EventType.EnablePlayerInput)
            {
                PlayerControls.LevelActions controls;
                // PlayerInputAction is a flags value, so one event can enable several actions;
                // each gets its prompt back on the prompt panel, except that secondary fire and
                // special action prompts also need the matching equipment.
                if (stageEvent.PlayerInputAction.HasFlag(StageEvent.PlayerInputActions.Pause))
                {
                    controls = GameCore.PlayerInput.Level;
                    controls.Pause.Enable();
                    // Removing the handler before adding it keeps a single subscription when Pause
                    // was already hooked once.
                    controls.Pause.performed -= Pause;
                    controls.Pause.performed += Pause;
                    UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
                        GameCore.PlayerInput.Level.Pause, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Pause"),
                        GameCore.Restrictions.None);
                }
                if (stageEvent.PlayerInputAction.HasFlag(StageEvent.PlayerInputActions.ToggleAutoFire))
                {
                    controls = GameCore.PlayerInput.Level;
                    controls.ToggleAutoFire.Enable();
                    UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
                        GameCore.PlayerInput.Level.ToggleAutoFire, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_AutoFire"),
                        GameCore.Restrictions.None);
                }
                if (stageEvent.PlayerInputAction.HasFlag(StageEvent.PlayerInputActions.Move))
                {
                    controls = GameCore.PlayerInput.Level;
                    controls.Move.Enable();
                    UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
                        GameCore.PlayerInput.Level.Move, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Move"),
                        GameCore.Restrictions.None);
                }
                if (stageEvent.PlayerInputAction.HasFlag(StageEvent.PlayerInputActions.PrimaryFire))
                {
                    controls = GameCore.PlayerInput.Level;
                    controls.PrimaryFire.Enable();
                    UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
                        GameCore.PlayerInput.Level.PrimaryFire, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_PrimaryFire"),
                        GameCore.Restrictions.None);
                }
                if (stageEvent.PlayerInputAction.HasFlag(StageEvent.PlayerInputActions.SecondaryFire))
                {
                    controls = GameCore.PlayerInput.Level;
                    controls.SecondaryFire.Enable();
                    // The action is enabled even without a secondary weapon; only the prompt
                    // depends on the equipment.
                    if (playerAircraft.Data.SecondaryWeapon != null)
                    {
                        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
                            GameCore.PlayerInput.Level.SecondaryFire, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_SecondaryFire"),
                            GameCore.Restrictions.None);
                    }
                }
                if (stageEvent.PlayerInputAction.HasFlag(StageEvent.PlayerInputActions.Evasion_Shield))
                {
                    controls = GameCore.PlayerInput.Level;
                    controls.ShieldEvasion.Enable();
                    if (playerAircraft.Data.Shield != null)
                    {
                        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
                            GameCore.PlayerInput.Level.ShieldEvasion, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Shield"),
                            GameCore.Restrictions.None);
                    }
                    else
                    {
                        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
                            GameCore.PlayerInput.Level.ShieldEvasion, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Evasion"),
                            GameCore.Restrictions.None);
                    }
                }
                if (stageEvent.PlayerInputAction.HasFlag(StageEvent.PlayerInputActions.SpecialAction))
                {
                    controls = GameCore.PlayerInput.Level;
                    controls.SpecialFire.Enable();
                    if (playerAircraft.Data.SpecialAction != null)
                    {
                        UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
                            GameCore.PlayerInput.Level.SpecialFire, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_SpecialAction"),
                            GameCore.Restrictions.None);
                    }
                }
            }
            else if (stageEvent.Type == StageEvent.EventType.ResetPlayerPosition)
            {
                // The move is awaited here, so the end condition starts being checked only after
                // the play area has been restored.
                yield return StartCoroutine(SetPlayerPosition(Vector3.zero, GameCore.MoveToOriginTime));
            }
            else if (stageEvent.Type == StageEvent.EventType.GivePlayerImmortality)
            {
                playerHealth.IsImmortal = true;
            }
            else if (stageEvent.Type == StageEvent.EventType.RemovePlayerImmortality)
            {
                playerHealth.IsImmortal = false;
            }
            else if (stageEvent.Type == StageEvent.EventType.FullHealPlayer)
            {
                playerHealth.AlterHealth(9999, false, GameCore.Faction.None);
            }
            else if (stageEvent.Type == StageEvent.EventType.SetPlayerEquipment)
            {
                // The slot is written only when EquipToSet is of the type that slot expects; a
                // mismatched or null asset leaves it unchanged.
                if (stageEvent.SlotToSet == GameCore.EquipmentSlot.Body)
                {
                    AircraftBodyData bodyData = stageEvent.EquipToSet as AircraftBodyData;
                    if (bodyData != null)
                    {
                        playerAircraft.Data.Body = bodyData;
                    }
                }
                else if (stageEvent.SlotToSet == GameCore.EquipmentSlot.Wings)
                {
                    AircraftWingsData wingsData = stageEvent.EquipToSet as AircraftWingsData;
                    if (wingsData != null)
                    {
                        playerAircraft.Data.Wings = wingsData;
                    }
                }
                else if (stageEvent.SlotToSet == GameCore.EquipmentSlot.PrimaryWeapon)
                {
                    AircraftWeaponData primWeaponData = stageEvent.EquipToSet as AircraftWeaponData;
                    if (primWeaponData != null)
                    {
                        playerAircraft.Data.PrimaryWeapon = primWeaponData;
                    }
                }
                else if (stageEvent.SlotToSet == GameCore.EquipmentSlot.SecondaryWeapon)
                {
                    AircraftWeaponData secWeaponData = stageEvent.EquipToSet as AircraftWeaponData;
                    if (secWeaponData != null)
                    {
                        playerAircraft.Data.SecondaryWeapon = secWeaponData;
                    }
                }
                else if (stageEvent.SlotToSet == GameCore.EquipmentSlot.Shield)
                {
                    AircraftShieldData shieldData = stageEvent.EquipToSet as AircraftShieldData;
                    if (shieldData != null)
                    {
                        playerAircraft.Data.Shield = shieldData;
                    }
                }
                else if (stageEvent.SlotToSet == GameCore.EquipmentSlot.SpecialAction)
                {
                    SpecialActionData specActData = stageEvent.EquipToSet as SpecialActionData;
                    if (specActData != null)
                    {
                        playerAircraft.Data.SpecialAction = specActData;
                    }
                }
                playerAircraft.InputHandlerInstance = playerAircraft.InputHandlerInstance;
            }
            else if (stageEvent.Type == StageEvent.EventType.RunScript)
            {
                StageEventScript.Run(stageEvent.Script);
            }
        }

        // End conditions are polled once per frame, and the do-while forms yield at least one
        // frame before their first check.
        if (stageEvent.EndCondition == StageEvent.EndConditions.AllEnemiesDefeated)
        {
            do
            {
                yield return null;
            } while (GameCore.InstancedEnemies.Count > 0);
        }
        else if (stageEvent.EndCondition == StageEvent.EndConditions.AllElementsDespawned)
        {
            // Same as AllEnemiesDefeated but also waits until no active TriggerableObject is left.
            do
            {
                yield return null;
            } while (GameCore.InstancedEnemies.Count > 0 ||
            FindObjectsOfType<TriggerableObject>().Length > 0);
        }
        else if (stageEvent.EndCondition == StageEvent.EndConditions.MessagePanelClosed)
        {
            // The flag is reset before subscribing so a close from an earlier message does not end
            // this wait.
            messagePanelManagerClosed = false;
            UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed += MessagePanelManagerClosed;
            do
            {
                yield return null;
            } while (!messagePanelManagerClosed);
            UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed -= MessagePanelManagerClosed;
            // Restores the actions recorded when the message was displayed, including the Pause
            // handler if Pause was among them.
            LoadLevelActions();
        }
        else if (stageEvent.EndCondition == StageEvent.EndConditions.PlayerMovedCertainDistance)
        {
            // Distance is the path length travelled, summed frame by frame, not the straight-line
            // displacement: moving 3 units right and 3 back counts as 6.
            Vector3 playerPosition = playerBody.transform.position;
            Vector3 previousPos = playerPosition;
            float dist = 0;
            while (dist < stageEvent.PlayerDistanceRequired)
            {
                playerPosition = playerBody.transform.position;
                dist += (previousPos - playerPosition).magnitude;
                previousPos = playerPosition;
                yield return null;
            }
        }
        else if (stageEvent.EndCondition == StageEvent.EndConditions.Time)
        {
            float timePassed = 0;
            // Counts scaled time, so pausing stops this clock.
            while (timePassed < stageEvent.TimeToEnd)
            {
                timePassed += Time.deltaTime;
                yield return null;
            }
        }

        // Waits for all co-waves; with none, the loop still yields one frame before completing. A
        // co-wave that does not finish keeps this event, and so its parent wave, open.
        do
        {
            eventCompleted = true;
            foreach (bool isCoWaveDone in coWaveChecker)
            {
                eventCompleted &= isCoWaveDone;
            }
            yield return null;
        } while (!eventCompleted);

        // Reportar que el wave ha terminado
        if (parentWaveChecker != null && checkerIndex >= 0 && checkerIndex < parentWaveChecker.Count)
        {
            parentWaveChecker[checkerIndex] = true;
        }
    }

    /// <summary>
    /// Decides whether an event runs. A null event and any condition not listed here are refused,
    /// and the health conditions return false while the player's Health does not exist yet.
    /// </summary>
    private bool EventStartConditionIsValid(StageEvent wave)
    {
        if (wave == null)
        {
            return false;
        }

        if (wave.StartCondition == StageEvent.StartConditions.Always)
        {
            return true;
        }

        if (wave.StartCondition == StageEvent.StartConditions.PlayerHealthFull)
        {
            // Exact comparison with 1, so any missing fraction of health counts as not full.
            return playerHealth != null && playerHealth.HealthPercentage == 1;
        }

        if (wave.StartCondition == StageEvent.StartConditions.PlayerHealthNotFull)
        {
            return playerHealth != null && playerHealth.HealthPercentage != 1;
        }

        if (wave.StartCondition == StageEvent.StartConditions.Difficulty)
        {
            // Difficulties lists the run difficulties under which this event runs.
            return wave.Difficulties.Contains(GameCore.CurrentRunData.Difficulty);
        }

        Debug.Log("Level Start Condition '" + wave.StartCondition + "' not handled");
        return false;
    }

    /// <summary>
    /// Creates spawnling.Quantity copies of one SpawnList entry. The entity asset's type decides
    /// what is built: aircraft data builds an aircraft and registers it as an enemy, obstacles and
    /// structures instantiate their prefab, and pickups are built through their own data. Each
    /// object is kept inactive while its components are added, then activated.
    /// </summary>
    private void Spawn(StageEvent wave, Spawnling spawnling)
    {
        // Clearing here means random positions avoid one another only within this call; spawns
        // from earlier entries are not avoided.
        bounds.Clear();

        for (int i = 0; i < spawnling.Quantity; i++)
        {
            Vector3 spawnPosition = GetSpawnPosition(spawnling.SpawnPosition);

            AircraftData aircraftData = null;
            Aircraft aircraft = null;
            ObstacleData obstacleData = null;
            StructureData structureData = null;
            PickUpData pickUpData = null;
            GameObject newObject = null;

            if (spawnling.Entity != null)
            {
                aircraftData = spawnling.Entity as AircraftData;
                obstacleData = spawnling.Entity as ObstacleData;
                structureData = spawnling.Entity as StructureData;
                pickUpData = spawnling.Entity as PickUpData;
                if (aircraftData != null)
                {
                    newObject = new(aircraftData.Name);
                    newObject.transform.position = spawnPosition;
                    // Every spawned entity takes this manager's rotation.
                    newObject.transform.rotation = transform.rotation;
                    aircraft = aircraftData.Instantiate(newObject);
                    GameCore.InstancedAircrafts.Add(aircraft);
                }
                else if (obstacleData != null)
                {
                    newObject = Instantiate(obstacleData.GameObject, spawnPosition, transform.rotation);
                    newObject.GetComponent<Obstacle>().Data = obstacleData;
                }
                else if (structureData != null)
                {
                    newObject = Instantiate(structureData.GameObject, spawnPosition, transform.rotation);
                }
                else if (pickUpData != null)
                {
                    newObject = pickUpData.Instantiate(spawnPosition, transform.rotation);
                }
            }

            // A null or unrecognised entity returns from the whole method, so no later copies of
            // this entry are made.
            if (newObject == null)
            {
                return;
            }

            // While the object is inactive, Unity defers Awake and OnEnable of the added
            // components until SetActive(true) below, by which time faction, AI and collider are
            // set.
            newObject.SetActive(false);

            if (aircraftData != null)
            {
                EnemyInputHandler enemy = newObject.AddComponent<EnemyInputHandler>();
                FactionSelector faction = newObject.AddComponent<FactionSelector>();
                AircraftCollider collider = newObject.AddComponent<AircraftCollider>();
                // Movement and primary fire AI come from the spawnling and the other four from the
                // wave event; each falls back to the aircraft data's own AI when null.
                enemy.SetAI(
                    spawnling.EntityMovement ?? aircraftData.MoveAI,
                    spawnling.PrimaryFire ?? aircraftData.PrimaryFireAI,
                    wave.SecondaryFire ?? aircraftData.SecondaryFireAI,
                    wave.ShieldMode ?? aircraftData.ShieldAI,
                    wave.EvasionMode ?? aircraftData.EvasionAI,
                    wave.SpecialMode ?? aircraftData.SpecialAI);
                faction.Faction = GameCore.Faction.Enemy;
                collider.Initialize();
                // Adding to InstancedEnemies is what makes AllEnemiesDefeated end conditions and
                // ManageStage wait for this aircraft.
                GameCore.InstancedEnemies.Add(enemy);
            }
            else if (obstacleData != null)
            {
                FactionSelector faction = newObject.AddComponent<FactionSelector>();
                faction.Faction = GameCore.Faction.Obstacle;
            }
            // Aircraft and obstacles get Health on the root object; structures get Health on each
            // child Obstacle instead.
            if (aircraftData != null || obstacleData != null)
            {
                newObject.AddComponent<Health>();
            }
            if (structureData != null)
            {
                foreach (Obstacle obstacle in newObject.GetComponentsInChildren<Obstacle>())
                {
                    newObject.AddComponent<FactionSelector>().Faction = GameCore.Faction.Obstacle;
                    obstacle.gameObject.AddComponent<Health>();
                }
            }
            newObject.SetActive(true);
        }
    }
    /// <summary>
    /// Dispatches on the spawn mode; an unknown mode returns the origin.
    /// </summary>
    private Vector3 GetSpawnPosition(SpawnMode spawnMode)
    {
        if (spawnMode.Mode == SpawnMode.Modes.Random)
        {
            return GetRandomSpawnPosition();
        }
        if (spawnMode.Mode == SpawnMode.Modes.FixedPosition)
        {
            return GetFixedPosition(spawnMode.Position, spawnMode.Range);
        }
        if (spawnMode.Mode == SpawnMode.Modes.InFrontOfPlayer)
        {
            return GetInFrontOfPlayerPosition(spawnMode.Range);
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Picks a random point on the enemy spawn plane at PlayAreaEnemyZSpawn, randomising only the
    /// axes the current view shows: x in top view, y in side view, both in back view. A candidate
    /// inside any earlier box in bounds is redrawn, and the accepted point gets its own box.
    /// </summary>
    private Vector3 GetRandomSpawnPosition()
    {
        Vector3 position = Vector3.zero;
        bool retry = true;
        while (retry)
        {
            // Other flight modes leave position at the origin.
            if (GameCore.CurrentFlightMode == GameCore.View.TopView)
            {
                position = new Vector3(UnityEngine.Random.Range(GameCore.PlayAreaXMin, GameCore.PlayAreaXMax), 0, GameCore.PlayAreaEnemyZSpawn);
            }
            else if (GameCore.CurrentFlightMode == GameCore.View.SideView)
            {
                position = new Vector3(0, UnityEngine.Random.Range(GameCore.PlayAreaYMin, GameCore.PlayAreaYMax), GameCore.PlayAreaEnemyZSpawn);
            }
            else if (GameCore.CurrentFlightMode == GameCore.View.BackView)
            {
                position = new Vector3(UnityEngine.Random.Range(GameCore.PlayAreaXMin, GameCore.PlayAreaXMax), UnityEngine.Random.Range(GameCore.PlayAreaYMin, GameCore.PlayAreaYMax), GameCore.PlayAreaEnemyZSpawn);
            }
            retry = false;
            foreach (var bound in bounds)
            {
                retry = retry || bound.Contains(position);
            }
        }

        bounds.Add(new(position, new(boundSize, boundSize, boundSize)));
        return position;
    }

    /// <summary>
    /// Turns a position given as ratios of the play area, -1 to 1 on each axis, into world
    /// coordinates: 0 is the centre, 1 the maximum edge and -1 the minimum edge. With XMin -10 and
    /// XMax 10 the centre is 0, and a ratio of 0.5 gives 0.5 * 0 + 0.5 * 10 = 5.
    /// </summary>
    private Vector3 GetFixedPosition(Vector2 position, Vector2 range)
    {
        float playAreaHorizontalSize = Mathf.Abs(GameCore.PlayAreaXMax - GameCore.PlayAreaXMin);
        float playAreaVerticalSize = Mathf.Abs(GameCore.PlayAreaYMax - GameCore.PlayAreaYMin);
        float playAreaCenterX = GameCore.PlayAreaXMin + (playAreaHorizontalSize * 0.5f);
        float playAreaCenterY = GameCore.PlayAreaYMin + (playAreaVerticalSize * 0.5f);
        float posRatioX = position.x;
        float posRatioY = position.y;
        // Random offsets are in ratio units, where 1 is half the area's size, so range 0.2 moves
        // the point by up to a tenth of the full width either way.
        float randomX = UnityEngine.Random.Range(-range.x, range.x);
        float randomY = UnityEngine.Random.Range(-range.y, range.y);

        // With a zero range the given ratio is used as is, without clamping.
        if (range != Vector2.zero)
        {
            posRatioX = Mathf.Clamp(posRatioX + randomX, -1, 1);
            posRatioY = Mathf.Clamp(posRatioY + randomY, -1, 1);
        }

        // Get final position
        posRatioX = ((1 - posRatioX) * playAreaCenterX) + (posRatioX * GameCore.PlayAreaXMax);
        posRatioY = ((1 - posRatioY) * playAreaCenterY) + (posRatioY * GameCore.PlayAreaYMax);

        // Each view places the ratio only on the axes it shows; the other axis of the spawn plane
        // sits at the area's centre.
        if (GameCore.CurrentFlightMode == GameCore.View.TopView)
        {
            return new Vector3(posRatioX, playAreaCenterY, GameCore.PlayAreaEnemyZSpawn);
        }
        else if (GameCore.CurrentFlightMode == GameCore.View.SideView)
        {
            return new Vector3(playAreaCenterX, posRatioY, GameCore.PlayAreaEnemyZSpawn);
        }
        else if (GameCore.CurrentFlightMode == GameCore.View.BackView)
        {
            return new Vector3(posRatioX, posRatioY, GameCore.PlayAreaEnemyZSpawn);
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Places a spawn on the enemy spawn plane lined up with the player's current x and y, shifted
    /// by a random fraction of the play area's size and clamped inside it. Example: an area 20
    /// wide, range.x 0.1 and player x 3 give an x between 1 and 5.
    /// </summary>
    private Vector3 GetInFrontOfPlayerPosition(Vector2 range)
    {
        // Returns the origin before the player body exists.
        if (playerBody == null)
        {
            return Vector3.zero;
        }

        Vector3 playerPos = playerBody.transform.position;
        float playAreaHorizontalSize = Mathf.Abs(GameCore.PlayAreaXMax - GameCore.PlayAreaXMin);
        float playAreaVerticalSize = Mathf.Abs(GameCore.PlayAreaYMax - GameCore.PlayAreaYMin);
        // Despite the ratio names, these hold world coordinates copied from the player.
        float posRatioX = playerPos.x;
        float posRatioY = playerPos.y;
        float offsetX = 0;
        float offsetY = 0;

        if (range != Vector2.zero)
        {
            float randomX = UnityEngine.Random.Range(-range.x, range.x);
            float randomY = UnityEngine.Random.Range(-range.y, range.y);
            offsetX = randomX * playAreaHorizontalSize;
            offsetY = randomY * playAreaVerticalSize;
        }

        if (GameCore.CurrentFlightMode == GameCore.View.TopView)
        {
            return new Vector3(Mathf.Clamp(posRatioX + offsetX, GameCore.PlayAreaXMin, GameCore.PlayAreaXMax), posRatioY, GameCore.PlayAreaEnemyZSpawn);
        }
        else if (GameCore.CurrentFlightMode == GameCore.View.SideView)
        {
            return new Vector3(posRatioX, Mathf.Clamp(posRatioY + offsetY, GameCore.PlayAreaYMin, GameCore.PlayAreaYMax), GameCore.PlayAreaEnemyZSpawn);
        }
        else if (GameCore.CurrentFlightMode == GameCore.View.BackView)
        {
            return new Vector3(
                Mathf.Clamp(posRatioX + offsetX, GameCore.PlayAreaXMin, GameCore.PlayAreaXMax),
                Mathf.Clamp(posRatioY + offsetY, GameCore.PlayAreaYMin, GameCore.PlayAreaYMax),
                GameCore.PlayAreaEnemyZSpawn);
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Narrows the play area onto one point over transitionTime and then restores it. It waits out
    /// any running view transition, marks the flight mode as Transitioning, lerps every min and max
    /// bound toward position, and at the end puts back the saved bounds and the flight mode held in
    /// NextFlightMode.
    /// </summary>
    private IEnumerator SetPlayerPosition(Vector3 position, float transitionTime)
    {

        while (GameCore.CurrentFlightMode == GameCore.View.Transitioning)
        {
            yield return null;
        }

        // When CurrentFlightMode already equals NextFlightMode the mode is not switched to
        // Transitioning, and the restore at the end writes that same value back.
        if (GameCore.CurrentFlightMode != GameCore.NextFlightMode)
        {
            GameCore.NextFlightMode = GameCore.CurrentFlightMode;
            GameCore.CurrentFlightMode = GameCore.View.Transitioning;
        }

        // Valores iniciales guardados
        float startX = GameCore.PlayAreaXMin;
        float targetX = GameCore.PlayAreaXMax;
        float startY = GameCore.PlayAreaYMin;
        float targetY = GameCore.PlayAreaYMax;
        float startZ = GameCore.PlayAreaZMin;
        float targetZ = GameCore.PlayAreaZMax;
        float timer = 0;

        // Interpolar posición
        do
        {
            // The do-while runs at least one frame, so a transitionTime of zero still lerps fully:
            // timer / 0 is infinity, which Mathf.Lerp clamps to 1.
            timer += Time.deltaTime;
            // Halfway through, with XMin -10, XMax 10 and a target x of 0, the bounds are -5 and
            // 5.
            GameCore.PlayAreaXMin = Mathf.Lerp(startX, position.x, timer / transitionTime);
            GameCore.PlayAreaXMax = Mathf.Lerp(targetX, position.x, timer / transitionTime);
            GameCore.PlayAreaYMin = Mathf.Lerp(startY, position.y, timer / transitionTime);
            GameCore.PlayAreaYMax = Mathf.Lerp(targetY, position.y, timer / transitionTime);
            GameCore.PlayAreaZMin = Mathf.Lerp(startZ, position.z, timer / transitionTime);
            GameCore.PlayAreaZMax = Mathf.Lerp(targetZ, position.z, timer / transitionTime);
            yield return null;
        } while (timer <= transitionTime);

        // Right after the final frame the saved bounds come back, so the play area has its size
        // from before the call; NextFlightMode returns to Transitioning.
        GameCore.CurrentFlightMode = GameCore.NextFlightMode;
        GameCore.NextFlightMode = GameCore.View.Transitioning;
        GameCore.PlayAreaXMin = startX;
        GameCore.PlayAreaXMax = targetX;
        GameCore.PlayAreaYMin = startY;
        GameCore.PlayAreaYMax = targetY;
        GameCore.PlayAreaZMin = startZ;
        GameCore.PlayAreaZMax = targetZ;
    }

    private void MessagePanelManagerClosed()
    {
        messagePanelManagerClosed = true;
    }

    /// <summary>
    /// Remembers the current state for Resume, then freezes the game and shows the pause panel.
    /// </summary>
    private void Pause(InputAction.CallbackContext obj)
    {
        lastState = StageState;
        StageState = GameCore.StageStates.Paused;
        OpenPanel(pausePanel);
    }

    /// <summary>
    /// Shared by every panel: stops scaled time, hides the target by zeroing its alpha rather than
    /// deactivating it, records and disables the enabled Level actions and turns on the Menu map.
    /// Resume undoes the alpha, actions and time scale.
    /// </summary>
    private void OpenPanel(GameObject panel)
    {
        Time.timeScale = 0;
        targetImage.color = new(targetImage.color.r, targetImage.color.g, targetImage.color.b, 0);
        panel.SetActive(true);
        SaveCurrentActiveLevelActions();
        GameCore.PlayerInput.Menu.Enable();
    }
    /// <summary>
    /// Records which Level actions are enabled, then disables the whole Level map and removes the
    /// Pause handler, so LoadLevelActions can bring back that set.
    /// </summary>
    private void SaveCurrentActiveLevelActions()
    {
        // The list is replaced on each call, so only the most recent snapshot can be restored.
        actions.Clear();
        if (GameCore.PlayerInput.Level.Pause.enabled)
        {
            actions.Add(GameCore.PlayerInput.Level.Pause);
        }
        if (GameCore.PlayerInput.Level.Move.enabled)
        {
            actions.Add(GameCore.PlayerInput.Level.Move);
        }
        if (GameCore.PlayerInput.Level.PrimaryFire.enabled)
        {
            actions.Add(GameCore.PlayerInput.Level.PrimaryFire);
        }
        if (GameCore.PlayerInput.Level.SecondaryFire.enabled)
        {
            actions.Add(GameCore.PlayerInput.Level.SecondaryFire);
        }
        if (GameCore.PlayerInput.Level.ToggleAutoFire.enabled)
        {
            actions.Add(GameCore.PlayerInput.Level.ToggleAutoFire);
        }
        if (GameCore.PlayerInput.Level.ShieldEvasion.enabled)
        {
            actions.Add(GameCore.PlayerInput.Level.ShieldEvasion);
        }
        if (GameCore.PlayerInput.Level.SpecialFire.enabled)
        {
            actions.Add(GameCore.PlayerInput.Level.SpecialFire);
        }

        GameCore.PlayerInput.Level.Disable();
        GameCore.PlayerInput.Level.Pause.performed -= Pause;
    }
    /// <summary>
    /// Re-enables the recorded actions; the Pause handler is hooked back only if Pause ended up
    /// enabled, matching its removal in SaveCurrentActiveLevelActions.
    /// </summary>
    private void LoadLevelActions()
    {
        foreach (var action in actions)
        {
            action.Enable();
        }
        if (GameCore.PlayerInput.Level.Pause.enabled)
        {
            GameCore.PlayerInput.Level.Pause.performed += Pause;
        }
    }

    /// <summary>
    /// Health changes arrive as signed amounts and only losses add to damageTaken: -15 then +10
    /// leaves it at 15.
    /// </summary>
    private void PlayerHealthAltered(float value)
    {
        if (value < 0)
        {
            damageTaken += -value;
        }
    }

    /// <summary>
    /// Deaths outside GameRunning, such as during the level-end sequence or while a defeat is
    /// already being shown, are ignored.
    /// </summary>
    private void PlayerDead()
    {
        if (StageState == GameCore.StageStates.GameRunning)
        {
            StartCoroutine(DisplayPlayerDefeat());
        }
    }

    /// <summary>
    /// Waits in scaled time, so the scene keeps playing during the defeat. The game ends when used
    /// credits equal RemainingCredits, which acts as the total here as in the credits label;
    /// otherwise the continue countdown starts.
    /// </summary>
    private IEnumerator DisplayPlayerDefeat()
    {
        StageState = GameCore.StageStates.PlayerDead;
        yield return new WaitForSeconds(playerDefeatWaitTime);

        if (GameCore.CurrentRunData.UsedCredits == GameCore.CurrentRunData.RemainingCredits)
        {
            //Game Over
            StageState = GameCore.StageStates.GameOver;
            OpenPanel(gameOverPanel);
            // Realtime wait because OpenPanel has set timeScale to 0 and a scaled wait would not
            // end.
            yield return new WaitForSecondsRealtime(1f);
            StartCoroutine(FinalScoreAnimation());
        }
        else
        {
            StartCoroutine(ContinueAnimation());
        }
    }

    /// <summary>
    /// Counts down from 10 once per unscaled second while the game is frozen. Confirm chooses to
    /// continue, Cancel cuts the current second short so the count drops at once, and reaching 0
    /// leads to game over with its own music and the final score.
    /// </summary>
    private IEnumerator ContinueAnimation()
    {
        int counter = 10;
        float timer = 0;
        bool retry = false;
        OpenPanel(continuePanel);
        GameCore.PlayerInput.Menu.Cancel.performed += CancelContinue;
        while (counter > 0 && !retry)
        {
            timer = 0;
            continueTimerText.text = counter.ToString();
            // Menu Confirm is polled through triggered each frame, while Cancel arrives through
            // the CancelContinue event; both are checked before the timer advances.
            while (timer < 1)
            {
                if (cancelContinue)
                {
                    cancelContinue = false;
                    break;
                }
                if (GameCore.PlayerInput.Menu.Confirm.triggered)
                {
                    retry = true;
                    break;
                }
                timer += Time.unscaledDeltaTime;
                yield return null;
            }
            // The count does not drop in the second Confirm was pressed, so the label keeps the
            // number shown.
            if (!retry)
            {
                counter--;
            }
        }
        GameCore.PlayerInput.Menu.Cancel.performed -= CancelContinue;
        continueTimerText.text = counter.ToString();

        if (retry)
        {
            // Continuing revives the same player object in place with respawn invulnerability and
            // spends one credit.
            playerHealth.EnableGraphics();
            playerHealth.Initialize();
            StartCoroutine(playerHealth.GiveRespawnInvulnerability());
            GameCore.CurrentRunData.UsedCredits++;
            creditsText.text = (GameCore.CurrentRunData.RemainingCredits - GameCore.CurrentRunData.UsedCredits).ToString();
            continuePanel.SetActive(false);
            // Resume restores lastState, which only Pause writes, so the state is set to
            // GameRunning right after.
            Resume();
            StageState = GameCore.StageStates.GameRunning;
        }
        else
        {
            AudioManager.Instance?.FadeBGM(0);
            yield return new WaitForSecondsRealtime(0.5f);
            continuePanel.SetActive(false);
            yield return new WaitForSecondsRealtime(0.5f);
            StageState = GameCore.StageStates.GameOver;
            OpenPanel(gameOverPanel);
            AudioManager.Instance?.PlayBGM(AudioManager.Instance.GameOverMusic);
            yield return new WaitForSecondsRealtime(1f);
            StartCoroutine(FinalScoreAnimation());
        }
    }

    private void CancelContinue(InputAction.CallbackContext obj)
    {
        cancelContinue = true;
    }

    /// <summary>
    /// Level-end sequence: the player's IsInvulnerableByApproaching flag is set and input is turned
    /// off, the music fades and changes to the fanfare, the camera stops following and moves to the
    /// end view while the aircraft flies forward, and after 4.5 scaled seconds the completed panel
    /// opens and the score animation starts.
    /// </summary>
    private IEnumerator LevelCompleted()
    {
        StageState = GameCore.StageStates.LevelCompleted;
        playerAircraft.GetComponent<Health>().IsInvulnerableByApproaching = true;
        GameCore.PlayerInput.Disable();
        UIUtilityCanvas.Instance.PromptPanel.Clear();
        targetImage.gameObject.SetActive(false);
        AudioManager.Instance?.FadeBGM(0);

        yield return new WaitForSeconds(1f);

        AudioManager.Instance?.PlayBGM(AudioManager.Instance.FanfareMusic);
        cameraControl.PlayerBodyTransform = null;
        // The flight mode is set to top view directly, without a transition.
        GameCore.CurrentFlightMode = GameCore.View.TopView;
        playerAircraft.MovementSpeedMultiplier = GameCore.AircraftLevelAnimationMovementSpeedMultiplier;
        // The input handler component is disabled, but the ForceDirection coroutine keeps running
        // because it was started on this manager.
        playerControl.enabled = false;
        StartCoroutine(playerControl.ForceDirection(Vector3.forward, 4.5f));
        cameraControl.AlterView(GameCore.EndView, GameCore.LevelEndCameraTransitionDuration);
        yield return new WaitForSeconds(4.5f);
        OpenPanel(levelCompletedPanel);

        yield return new WaitForSecondsRealtime(1f);

        StartCoroutine(FinalScoreAnimation());
    }

    /// <summary>
    /// Computes the stage's final score and reveals it field by field. Bonuses count only for a
    /// completed stage, and the final StageScore is written to the run before the panel opens. Each
    /// field, then the rank image, appears after half an unscaled second, and Menu Confirm skips
    /// the waits. It then goes to the pause menu after a game over, straight to the completed menu
    /// on the last stage outside Adventure mode, or to the power-up panel.
    /// </summary>
    private IEnumerator FinalScoreAnimation()
    {
        TimeSpan timeDifference = DateTime.UtcNow - startTime;
        // Elapsed play time from startTime as minutes and seconds: 125 seconds shows 02:05, and
        // minutes keep counting past an hour, so 3725 seconds shows 62:05.
        diffMultiplierText.text = ((int)timeDifference.TotalMinutes).ToString("00") + ":" + timeDifference.Seconds.ToString("00");

        float timer = 0;
        TextMeshProUGUI[] fields = new TextMeshProUGUI[] { levelScoreText, noDmgBonusText, noRetryBonusText, finalScoreText, runScoreText };
        float baseStageScore = GameCore.CurrentRunData.StageScore;
        // damageTaken must be exactly zero and the state LevelCompleted; after a game over both
        // bonuses are 0.
        int noDmgBonus = (damageTaken == 0 && StageState == GameCore.StageStates.LevelCompleted) ? level.NoDamageBonus : 0;
        int noRetryBonus = (GameCore.CurrentRunData.UsedCredits == 0 && StageState == GameCore.StageStates.LevelCompleted) ? level.NoRetryBonus : 0;
        recordDateTime = DateTime.UtcNow;
        GameCore.CurrentRunData.StageScore = baseStageScore + noDmgBonus + noRetryBonus;
        skipScoreAnimation = false;
        OpenPanel(finalScorePanel);
        GameCore.PlayerInput.Menu.Confirm.performed += SkipScoreAnimation;
        // Fields are filled in array order; once skipped, the rest are written in the same frame.
        for (int i = 0; i < fields.Length; i++)
        {
            if (!skipScoreAnimation)
            {
                timer = 0;
                while (timer < 0.5)
                {
                    if (skipScoreAnimation)
                    {
                        break;
                    }
                    timer += Time.unscaledDeltaTime;
                    yield return null;
                }
            }
            if (fields[i] == levelScoreText)
            {
                levelScoreText.text = baseStageScore.ToString("N0");
            }
            else if (fields[i] == noDmgBonusText)
            {
                noDmgBonusText.text = noDmgBonus.ToString("N0");
            }
            else if (fields[i] == noRetryBonusText)
            {
                noRetryBonusText.text = noRetryBonus.ToString("N0");
            }
            else if (fields[i] == finalScoreText)
            {
                finalScoreText.text = GameCore.CurrentRunData.StageScore.ToString("N0");
            }
            else
            {
                // The run score shown is the run's AvailableScore plus this stage's score.
                runScoreText.text = (GameCore.CurrentRunData.AvailableScore + GameCore.CurrentRunData.StageScore).ToString("N0");
            }
        }
        if (!skipScoreAnimation)
        {
            timer = 0;
            while (timer < 0.5)
            {
                if (skipScoreAnimation)
                {
                    break;
                }
                timer += Time.unscaledDeltaTime;
                yield return null;
            }
        }

        Image target = null;
        // Every reward whose MinimumScore the score exceeds overwrites target, so the last match
        // in the Rewards list wins and list order decides the rank. Example: rewards C at 1000
        // then B at 5000 with a score of 6000 end on B; an unknown rank string leaves target
        // unchanged.
        foreach(StageReward reward in level.Rewards)
        {
            // The score is truncated to int before comparing, and a score equal to MinimumScore
            // does not qualify.
            if((int)GameCore.CurrentRunData.StageScore > reward.MinimumScore)
            {
                if(reward.Rank.Rank == "S")
                {
                    target = rankSImage;
                }
                else if (reward.Rank.Rank == "A")
                {
                    target = rankAImage;
                }
                else if (reward.Rank.Rank == "B")
                {
                    target = rankBImage;
                }
                else if (reward.Rank.Rank == "C")
                {
                    target = rankCImage;
                }
            }
        }

        if(target != null)
        {
            timer = 0;
            // Alpha rises linearly from 0 to 1 over half a second; a skip sets it to 1 at once.
            while (timer < 0.5)
            {
                if (skipScoreAnimation)
                {
                    Color skipColor = target.color;
                    skipColor.a = 1;
                    target.color = skipColor;
                    break;
                }
                timer += Time.unscaledDeltaTime;
                //Use lerp to adjust color alpha of rank
                Color color = target.color;
                color.a = Mathf.Lerp(0, 1, timer / 0.5f);
                target.color = color;
                yield return null;
            }
        }

        GameCore.PlayerInput.Menu.Confirm.performed -= SkipScoreAnimation;
        // After a game over the pause menu returns one realtime second later, with the game over
        // panel hidden.
        if (StageState == GameCore.StageStates.GameOver)
        {
            yield return new WaitForSecondsRealtime(1f);
            gameOverPanel.SetActive(false);
            OpenPanel(pausePanel);
        }
        else if (GameCore.CurrentRunData.IsLastStage && GameCore.CurrentRunData.RunMode != RunData.RunModes.Adventure)
        {
            DisplayLevelCompletedMenu();
        }
        else
        {
            // Cards are collected after a 0.1 second realtime wait, and each ScoreSpent refreshes
            // the run score label; the panel's closed event leads on to the completed menu.
            powerUpPanel.gameObject.SetActive(true);
            powerUpPanel.PowerUpPanelClosed += PowerUpPanel_PowerUpPanelClosed;
            UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
                GameCore.PlayerInput.Menu.Confirm, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_Upgrade"),
                GameCore.Restrictions.None);
            UIUtilityCanvas.Instance.PromptPanel.AddPrompt(
                GameCore.PlayerInput.Menu.Cancel, LocalizationSettings.StringDatabase.GetLocalizedString("UIStrings", "Act_ClosePowerUp"),
                GameCore.Restrictions.None);
            yield return new WaitForSecondsRealtime(0.1f);
            UIPowerUpCard[] cards = powerUpPanel.GetComponentsInChildren<UIPowerUpCard>();
            foreach (UIPowerUpCard card in cards)
            {
                card.ScoreSpent += UpdateTotalScore;
            }
        }
    }

    private void SkipScoreAnimation(InputAction.CallbackContext obj)
    {
        skipScoreAnimation = true;
    }

    /// <summary>
    /// Called when a power-up card spends score; recomputes the label from the run data instead of
    /// tracking the spent amount.
    /// </summary>
    private void UpdateTotalScore()
    {
        runScoreText.text = (GameCore.CurrentRunData.AvailableScore + GameCore.CurrentRunData.StageScore).ToString("N0");
    }

    /// <summary>
    /// Hides and unhooks the power-up panel, clears the prompts and shows the completed menu.
    /// </summary>
    private void PowerUpPanel_PowerUpPanelClosed()
    {
        powerUpPanel.gameObject.SetActive(false);
        powerUpPanel.PowerUpPanelClosed -= PowerUpPanel_PowerUpPanelClosed;
        UIUtilityCanvas.Instance.PromptPanel.Clear();
        UIPowerUpCard[] cards = powerUpPanel.GetComponentsInChildren<UIPowerUpCard>();
        foreach (UIPowerUpCard card in cards)
        {
            card.ScoreSpent -= UpdateTotalScore;
        }
        DisplayLevelCompletedMenu();
    }

    private void DisplayLevelCompletedMenu()
    {
        levelCompletedPanel.gameObject.SetActive(false);
        OpenPanel(pausePanel);
    }

    /// <summary>
    /// Closes the pause panel and undoes OpenPanel: target alpha back to 1, recorded Level actions
    /// re-enabled, state restored from lastState and time scale back to 1. It hides only
    /// pausePanel, so callers close other panels themselves, as ContinueAnimation does.
    /// </summary>
    public void Resume()
    {
        pausePanel.SetActive(false);
        targetImage.color = new(targetImage.color.r, targetImage.color.g, targetImage.color.b, 1);
        LoadLevelActions();
        StageState = lastState;
        Time.timeScale = 1f;
    }

    /// <summary>
    /// Only an Arcade run with stages left reloads the level scene with the next stage; every other
    /// case, including the last stage, goes through GoToMain.
    /// </summary>
    public void NextLevel()
    {
        if (GameCore.CurrentRunData.RunMode == RunData.RunModes.Arcade && !GameCore.CurrentRunData.IsLastStage)
        {
            levelCompletedPanel.SetActive(false);
            // Input is released and time restored before the run advances and the aircraft's
            // levels are stored.
            ResetGame(true);
            GameCore.CurrentRunData.SetNextStage();
            SavePowerUps();
            TransitionManager.Instance?.SetNewScene((int)GameCore.Scenes.GameLevel);
        }
        else
        {
            GoToMain();
        }
    }

    /// <summary>
    /// Copies the aircraft's equipment levels into the run's aircraft record; does nothing if the
    /// player was never created.
    /// </summary>
    private void SavePowerUps()
    {
        if (playerAircraft == null)
        {
            return;
        }

        GameCore.CurrentRunData.PlayerAircraft.BodyLevel = playerAircraft.BodyLevel;
        GameCore.CurrentRunData.PlayerAircraft.WingsLevel = playerAircraft.WingsLevel;
        GameCore.CurrentRunData.PlayerAircraft.PrimWpnLevel = playerAircraft.PrimaryWeaponLevel;
        GameCore.CurrentRunData.PlayerAircraft.SecWpnLevel = playerAircraft.SecondaryWeaponLevel;
        GameCore.CurrentRunData.PlayerAircraft.ShieldLevel = playerAircraft.ShieldLevel;
        GameCore.CurrentRunData.PlayerAircraft.SpecialActionLevel = playerAircraft.SpecialActionLevel;
    }

    /// <summary>
    /// Writes an Arcade high-score record, only after the final score panel has been opened, since
    /// that is where StageScore gets its bonuses and recordDateTime is set.
    /// </summary>
    private void SaveCurrentRecord()
    {
        if (!finalScorePanel.activeInHierarchy)
        {
            return;
        }

        RecordDataList list = RecordDataList.Load();
        RecordData record = new RecordData();
        record.Pilot = GameCore.CurrentPilot;
        record.AicraftName = GameCore.CurrentRunData.PlayerAircraft.AircraftName;
        // After a game over the current stage's score is left out and the stage does not count as
        // completed; otherwise both are included. Example: CurrentStageIndex 2 gives
        // LevelCompleted 2 on game over and 3 on completion.
        if (StageState == GameCore.StageStates.GameOver)
        {
            record.Score = (int)GameCore.CurrentRunData.CumulativeScore;
        }
        else
        {
            record.Score = (int)(GameCore.CurrentRunData.CumulativeScore + GameCore.CurrentRunData.StageScore);
        }
        record.Difficulty = GameCore.CurrentRunData.Difficulty.ID;
        record.Date = new(recordDateTime);
        if (StageState == GameCore.StageStates.GameOver)
        {
            record.LevelCompleted = GameCore.CurrentRunData.CurrentStageIndex;
        }
        else
        {
            record.LevelCompleted = GameCore.CurrentRunData.CurrentStageIndex + 1;
        }

        // Records without a positive score are neither saved nor compared with the pilot's best.
        if (record.Score <= 0)
        {
            return;
        }

        list.AddRecord(record);
        RecordDataList.Save(list);

        // The pilot's best arcade score is updated and saved only when strictly beaten.
        if (record.Score <= GameCore.CurrentPilot.BestArcadeScore)
        {
            return;
        }

        GameCore.CurrentPilot.BestArcadeScore = record.Score;
        PilotDataList.Update(GameCore.CurrentPilot);
    }

    /// <summary>
    /// Asks for confirmation except in Tutorial runs, which restart at once. Menu navigation is
    /// disabled while the choice panel is open and re-enabled if the answer is No.
    /// </summary>
    public void Restart()
    {
        pausePanel.GetComponent<LevelMenuNavigator>().enabled = false;
        if (GameCore.CurrentRunData.RunMode != RunData.RunModes.Tutorial)
        {
            UIUtilityCanvas.Instance.ChoicePanel.Display(
                1f,
                GameCore.ChoiceDictionary.RestartStageRequest,
                new LocalizedString[] { GameCore.ChoiceDictionary.OptionYes, GameCore.ChoiceDictionary.OptionNo });
            UIUtilityCanvas.Instance.ChoicePanel.ResponseChosen += RestartResponse; ;
        }
        else
        {
            RestartResponse(0);
        }
    }
    /// <summary>
    /// Response index 0 is the first option, Yes, and any other index counts as No; the handler
    /// removes itself first so it runs once per question.
    /// </summary>
    private void RestartResponse(int response)
    {
        UIUtilityCanvas.Instance.ChoicePanel.ResponseChosen -= RestartResponse;
        if (response == 0) // Yes
        {
            // Reloading the level scene restarts the same stage, since the run's stage is not
            // advanced here.
            ResetGame(true);
            TransitionManager.Instance?.SetNewScene((int)GameCore.Scenes.GameLevel);
        }
        else
        {
            pausePanel.GetComponent<LevelMenuNavigator>().enabled = true;
        }
    }
    /// <summary>
    /// Leaves the stage for the run's parent scene. The Arcade record is saved while StageState and
    /// CurrentStageIndex still describe this stage, and only then is the run advanced.
    /// </summary>
    public void GoToMain()
    {
        levelCompletedPanel.SetActive(false);
        gameOverPanel.SetActive(false);
        pausePanel.SetActive(false);

        if (GameCore.CurrentRunData.RunMode == RunData.RunModes.Arcade)
        {
            SaveCurrentRecord();
        }

        ResetGame(true);

        GameCore.CurrentRunData.SetNextStage();
        SavePowerUps();

        // Leaving from pause or after a game over invalidates the run; leaving from the menu after
        // completing the stage keeps it valid.
        if (StageState == GameCore.StageStates.Paused || StageState == GameCore.StageStates.GameOver)
        {
            GameCore.CurrentRunData.IsValid = false; //Cancel Game if paused or game over without finishing all levels
        }

        TransitionManager.Instance?.SetNewScene((int)GameCore.CurrentRunData.ParentScene);
    }

    /// <summary>
    /// Closes the game: in Arcade runs the record is saved first, and input and time scale are
    /// reset before GameCore.CloseGame starts.
    /// </summary>
    public void Exit()
    {
        levelCompletedPanel.SetActive(false);
        gameOverPanel.SetActive(false);
        pausePanel.SetActive(false);

        if (GameCore.CurrentRunData.RunMode == RunData.RunModes.Arcade)
        {
            SaveCurrentRecord();
        }

        ResetGame(true);
        StartCoroutine(GameCore.CloseGame());
    }

    /// <summary>
    /// Cleanup when the manager is disabled or its scene unloads: input and time scale are reset,
    /// player health events unhooked, the instance registries emptied and the message panel handler
    /// removed in case a message wait was still running.
    /// </summary>
    private void OnDisable()
    {
        ResetGame(true);
        if (playerHealth != null)
        {
            playerHealth.HealthAltered -= PlayerHealthAltered;
            playerHealth.Dead -= PlayerDead;
        }
        GameCore.InstancedAircrafts.Clear();
        GameCore.InstancedEnemies.Clear();
        UIUtilityCanvas.Instance.MessagePanel.MessagePanelClosed -= MessagePanelManagerClosed;
    }

    /// <summary>
    /// Restores normal time and, when exitScene is true, turns off the Level map and removes the
    /// Pause handler, so the shared PlayerInput stops calling Pause on this manager.
    /// </summary>
    private void ResetGame(bool exitScene)
    {
        Time.timeScale = 1;
        if (exitScene)
        {
            GameCore.PlayerInput.Level.Disable();
            GameCore.PlayerInput.Level.Pause.performed -= Pause;
        }
    }
}

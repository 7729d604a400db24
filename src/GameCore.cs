using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Localization.Settings;

// Static class to store global variables and settings
public static class GameCore
{

    public const string PlayerPrefBgmVolume = "bgm-volume";
    public const string PlayerPrefSfxVolume = "sfx-volume";
    public const string PlayerPrefLocale = "locale";
    public const string PlayerPrefQuality = "quality";
    public const string PlayerPrefControlScheme = "controlscheme";
    public const string AnimatorShakeTriggerName = "ShakeTrigger";
    public const string SorakuName = "Soraku";

    /// <summary>
    /// Maximum level aircraft parts can reach.
    /// Primarily used to note parts unlocking during the Adventure mode.
    /// </summary>
    public const int MaxAircraftPartLevel = 10;

    /// <summary>
    /// Number of starting slots of each type in the Adventure mode.
    /// </summary>
    public const int AdventureStartingSlots = 1;

    /// <summary>
    /// Max amount of pilots that can be instantiated in the pilot selection 2D menu
    /// </summary>
    public const int MaxPilots = 100;


    #region Multipliers - Min and Max

    public const int MultiplierDropRate = -10;
    public const float MultiplierDropTime = 0.5f;

    // Animations
    public const float UIPanelAnimationTime = 0.2f;
    public const float MovementInputSmoothTime = 0.2f;
    public const float ShieldAnimationTime = 0.1f;
    public const float FantasyEvasionAnimationTime = 0.1f;
    public const float MoveToOriginTime = 0.5f;

    public const float PropulsorSpeedBaseValue = 5f;
    public const float PropulsorSpeedMultiplier = 0.1f;

    public const float WeaponRotationTime = 1f;

    public const float RespawnInvulnerabilityTime = 1f;
    public const float TriggerableObjectsShrinkDuration = 0.2f;
    public const float TriggerableObjectsInViewMaxTime = 10f;
    public const float TriggerableObjectsDestroyOffsetTime = 1f;

    public const float ThresholdRotationSpeed = 100f;

    // Shield stats
    public const float ShieldChargeValueMax = 100.0f;
    /// <summary>
    /// Fraction of the shield charge maximum; 0.3 of 100 is 30.
    /// </summary>
    public const float ShieldWarningPercentage = 0.3f;

    // Special action stats
    public const float SpecialActionChargeValueMax = 100.0f;

    public const float ContinousDamageTimeInterval = 0.1f;

    /// <summary>
    /// Time in which the aircraft is damaged or shielded and the HitMaterial is applied.
    /// </summary>
    public const float HitFlashDuration = 0.08f;

    /// <summary>
    /// Time in which the game is frozen when an aircraft is damaged.
    /// </summary>
    public const float HitStopDuration = 0.04f;

    public const float AircraftLevelAnimationMovementSpeedMultiplier = 2f;

    // Level end
    public const float LevelEndCameraTransitionDuration = 1.5f;
    public const float LevelEndWaitTime = 1f;
    public const float LevelEndExtraWaitTime = 3f;

    // Ship stats
    public const float MinTotalHealth = 1f;
    public const float MaxTotalHealth = 5000f;

    public const float MinDamageReduction = 0f;
    public const float MaxDamageReduction = 0.5f;

    public const int MinWeaponAmount = 1;
    public const int MaxWeaponAmount = 4;

    public const float MinResistance = 1f;
    public const float MaxResistance = 10000f;

    public const float MinArmament = 1f;
    public const float MaxArmament = 8f;

    public const float MinMovementSpeed = 20f;
    public const float MaxMovementSpeed = 65f;

    public const float MinEvasionCooldown = 1f;
    public const float MaxEvasionCooldown = 2f;

    public const float MinEvasionInvincibility = 0.5f;
    public const float MaxEvasionInvincibility = 1f;

    public const float MinEvasionSpeedMultiplier = 1f;
    public const float MaxEvasionSpeedMultiplier = 3f;

    public const float MinEvasion = -1.3f;
    public const float MaxEvasion = 1.9499998f;

    // Weapon data
    public const float MinWeaponCooldown = 0.05f;
    public const float MaxWeaponCooldown = 3f;

    public const int MinWeaponBullets = 1;
    public const int MaxWeaponBullets = 100;

    public const float MinWeaponReloadTime = 0f;
    public const float MaxWeaponReloadTime = 3f;

    public const float MinWeaponThreshold = 0f;
    public const float MaxWeaponThreshold = 180f;

    public const float MinWeaponOffset = 0f;
    public const float MaxWeaponOffset = 3f;

    // Projectile stats
    public const float MinProjectileDamage = 0f;
    public const float MaxProjectileDamage = 1000f;

    public const float MinProjectileScaleMultiplier = 0f;
    public const float MaxProjectileScaleMultiplier = 20f;

    public const float MinProjectileSpeed = 0f;
    public const float MaxProjectileSpeed = 120f;

    public const float MinProjectileDuration = 0f;
    public const float MaxProjectileDuration = 10f;

    public const float MinProjectileRange = 0f;
    public const float MaxProjectileRange = 200f;

    public const float MinProjectileExplosionTime = 0f;
    public const float MaxProjectileExplosionTime = 3f;

    public const float MinProjectileExplosionScale = 0f;
    public const float MaxProjectileExplosionScale = 10f;

    public const float MinProjectileFindRange = 0f;
    public const float MaxProjectileFindRange = 50f;

    public const float MinProjectileRotationSpeed = 0f;
    public const float MaxProjectileRotationSpeed = 30f;

    public const float MinEffectChance = 0f;
    public const float MaxEffectChance = 1f;

    public const float MinPower = 0f;
    public const float MaxPower = 2000f;

    public const float MinExtras = 0f;
    public const float MaxExtras = 6f;

    public const float MinShieldSize = 0.2f;
    public const float MaxShieldSize = 3f;

    public const float MinShieldChargeRate = 0f;
    public const float MaxShieldChargeRate = 400f;

    public const float MinShieldConsumeRate = 0f;
    public const float MaxShieldConsumeRate = 400f;

    public const float MinShieldHealth = 1000f;
    public const float MaxShieldHealth = 10000f;

    public const float MinShieldCooldown = 0f;
    public const float MaxShieldCooldown = 3f;

    public const float MinShieldSpeedMultiplier = 0f;
    public const float MaxShieldSpeedMultiplier = 3f;

    public const float MinShieldProtection = 0f;
    public const float MaxShieldProtection = 4f;

    /// <summary>
    /// Cover multipliers rise with how much of the aircraft the shield covers, from 0.1 with no
    /// cover to 1 with full cover.
    /// </summary>
    public const float ShieldCoverMultiplierNone = 0.1f;
    public const float ShieldCoverMultiplierFront = 0.25f;
    public const float ShieldCoverMultiplierSemi = 0.5f;
    public const float ShieldCoverMultiplierFull = 1f;

    // Special Action stats
    public const float MinSpecialChargeRate = 1.5f;
    public const float MaxSpecialChargeRate = 6.6f;

    // Type: Fire Projectiles
    public const int MinSpecialFireProjectilesCount = 10;
    public const int MaxSpecialFireProjectilesCount = 60;

    public const float MinSpecialFireCooldown = 0.05f;
    public const float MaxSpecialFireCooldown = 0.5f;

    /// <summary>
    /// Angles in degrees; 360 is a full circle.
    /// </summary>
    public const int MinSpecialFireAreaOfEffect = 0; // degrees
    public const int MaxSpecialFireAreaOfEffect = 360; // degrees

    // Type: Power Up
    public const float MinSpecialPowerUpDuration = 1f;
    public const float MaxSpecialPowerUpDuration = 5f;

    // Type: Summon
    public const float MinSpecialSummonDuration = 1f;
    public const float MaxSpecialSummonDuration = 6f;
    public const int MinSpecialSummonLevel = 0;
    public const int MaxSpecialSummonLevel = 5;

    // Type: Invencibility
    public const float MinSpecialInvincibilityDuration = 1f;
    public const float MaxSpecialInvincibilityDuration = 5f;
    public const int MinSpecialInvincibilityHealValue = 1;
    public const int MaxSpecialInvincibilityHealValue = 5000;

    // Effect: Health alteration
    public const int MinHealthAlterEffectTimes = 1;
    public const int MaxHealthAlterEffectTimes = 100;
    public const float MinHealthAlterEffectAlteration = -999f;
    public const float MaxHealthAlterEffectAlteration = 999f;
    public const float MinHealthAlterEffectInterval = 0.001f;
    public const float MaxHealthAlterEffectInterval = 10f;

    // Effect: Modifier
    public const float MinModifierEffectDuration = 1f;
    public const float MaxModifierEffectDuration = 60f;

    public const int MinModifierEffectLevelModifier = -5;
    public const int MaxModifierEffectLevelModifier = 5;

    public const float MinModifierEffectMultiplier = -3f;
    public const float MaxModifierEffectMultiplier = 3f;

    #endregion

    #region Enums

    public enum StageStates
    {
        Initialization,
        GameRunning,
        Paused,
        PlayerDead,
        GameOver,
        LevelCompleted
    }

    public enum ChooseAircraftModes
    {
        Arcade,
        Adventure
    }

    /// <summary>
    /// In which view the game currently is.
    /// Initially all views start as "Transiting" because there is an animation
    /// that turns the current level flight mode (2D, 2.5D or 3D) to the desired
    /// flight mode (if they're are different).
    /// </summary>
    public enum View
    {
        Transitioning,
        TopView,
        SideView,
        BackView
    }

    /// <summary>
    /// Game identifier for each equipment slot state included in Body, Wings, Weapons and Shields.
    /// The value is used to identify the child object within the aircraft state game object and to determine
    /// that state's transform.
    /// </summary>
    public enum EquipmentSlot
    {
        /// <summary>
        /// Starts at 1, so values map to child objects of the aircraft state object by this number;
        /// reordering or inserting entries changes which child is used.
        /// </summary>
        Body = 1,
        Wings,
        PrimaryWeapon,
        SecondaryWeapon,
        Shield,
        SpecialAction
    }

    /// <summary>
    /// Game identifier for each scene included in the build.
    /// </summary>
    public enum Scenes
    {
        /// <summary>
        /// The order must match the scene order in the build if the value is used as a build index.
        /// </summary>
        PilotMenu,
        MainMenu,
        ArcadeRanking,
        ChooseAircraft,
        GameLevel,
        AdventureMap,
        Workshop,
        Inventory
    }

    public enum Faction
    {
        None,
        Player,
        Enemy,
        Obstacle
    }

    public enum Restrictions
    {
        None,
        Vertical,
        Horizontal,
        Up,
        Down,
        Left,
        Right
    }

    #endregion

    #region Tips

    /// <summary>
    /// Keys for pilot events that record which help messages were already shown; each must stay
    /// unique.
    /// </summary>
    public static int PilotEventKeyFirstStart = 0;
    public static int PilotEventKeyHelpChooseAircraft = 1;
    public static int PilotEventKeyHelpAdventure = 2;
    public static int PilotEventKeyHelpWorkshop = 3;

    #endregion


    /// <summary>
    /// Stores the data of the current run.
    /// </summary>
    public static RunData CurrentRunData { get; private set; } = null;

    /// <summary>
    /// All mandatory and optional aircrafts' parts configurations. 
    /// </summary>
    public static ShipFamilyList AircraftFamilyDB { get; private set; } = null;

    /// <summary>
    /// Database of available Avatars for pilots' customization.
    /// </summary>
    public static AvatarList AvatarListDB { get; private set; } = null;

    /// <summary>
    /// Database of available parts to build aircrafts.
    /// </summary>
    public static ShipPartList AircraftPartsDB { get; private set; } = null;

    /// <summary>
    /// Database of possible stages in Arcade mode.
    /// </summary>
    public static StageList ArcadeStages { get; private set; } = null;

    /// <summary>
    /// Database of possible aircrafts in Adventure mode.
    /// </summary>
    public static AircraftDataList AdventureAircraftsDB { get; private set; } = null;

    /// <summary>
    /// Database of possible stages in Adventure mode.
    /// </summary>
    public static StageList AdventureStagesDB { get; private set; } = null;

    /// <summary>
    /// Database of possible starting stages in Adventure mode.
    /// </summary>
    public static StartingStageList AdventureStartStagesDB { get; private set; } = null;

    /// <summary>
    /// Database of possible aircrafts in Arcade mode.
    /// </summary>
    public static AircraftDataList ArcadeAircraftsDB { get; private set; } = null;

    /// <summary>
    /// Reference to Tutorial data to be displayed in Tutorial controller.
    /// </summary>
    public static Tutorial TutorialDB { get; private set; } = null;

    /// <summary>
    /// Difficulties for Arcade mode.
    /// </summary>
    public static GameDifficultyList GameDifficultiesDB { get; private set; } = null;

    /// <summary>
    /// Flag to navigate between to the different ChooseAircraft modes: Arcade, Adventure.
    /// </summary>
    public static ChooseAircraftModes ChooseAircraftMode = ChooseAircraftModes.Arcade;

    // Play area boundaries
    public static float PlayAreaXMin;
    public static float PlayAreaXMax;
    public static float PlayAreaYMin;
    public static float PlayAreaYMax;
    public static float PlayAreaZMin;
    public static float PlayAreaZMax;
    public static float PlayAreaEnemyZSpawn;
    public static float PlayAreaEnemyZLimit;

    public static bool TargetVisible;

    /// <summary>
    /// Set of all possible controls devices.
    /// </summary>
    public static string[] SupportedDevices = new string[] { "Keyboard", "Mouse", "Gamepad" };

    /// <summary>
    /// Set of all possible control schemes. 
    /// </summary>
    public static string[] ControlSchemes = new string[] { "KeyboardMouse", "Keyboard", "Gamepad" };

    /// <summary>
    /// Current active control scheme.
    /// </summary>
    public static string ActiveControlScheme = "KeyboardMouse";

    /// <summary>
    /// Event triggered when current view gets updated.
    /// </summary>
    public static event System.Action CurrentViewChanged;

    /// <summary>
    /// Event triggered when BGM Volume is updated.
    /// </summary>
    public static event System.Action CurrentBGMVolumeChanged;

    /// <summary>
    /// Event triggered when SFX Volume is updated.
    /// </summary>
    public static event System.Action CurrentSFXVolumeChanged;

    private static float bgmVolume = 0.7f;
    public static float BgmVolume
    {
        get => bgmVolume; set
        {
            // No clamping; the value is stored and broadcast as given.
            bgmVolume = value;

            CurrentBGMVolumeChanged?.Invoke();
        }
    }

    private static float sfxVolume = 0.7f;
    public static float SfxVolume
    {
        get => sfxVolume; set
        {
            sfxVolume = value;

            CurrentSFXVolumeChanged?.Invoke();
        }
    }

    /// <summary>
    /// Normalizer to unify output movement speeds. It uses TopView as reference.
    /// </summary>
    public static Vector3 TopViewSpeedNormalizer
    {
        get
        {
            // Each component is the play area extent over 100, so a speed of 100 crosses the whole
            // area. Example: X from -30 to 30 gives 60 / 100 = 0.6. The third component is 1
            // because TopView has no movement depth.
            return new Vector3(Mathf.Abs(PlayAreaXMax - PlayAreaXMin) / 100f,
                Mathf.Abs(PlayAreaZMax - PlayAreaZMin) / 100f,
                1);
        }
    }

    /// <summary>
    /// Normalizer to unify output movement speeds. It uses SideView as reference.
    /// </summary>
    public static Vector3 SideViewSpeedNormalizer
    {
        get
        {
            return new Vector3(Mathf.Abs(PlayAreaZMax - PlayAreaZMin) / 100f,
                Mathf.Abs(PlayAreaYMax - PlayAreaYMin) / 100f,
                1);
        }
    }

    /// <summary>
    /// Normalizer to unify output movement speeds. It uses BackView as reference.
    /// </summary>
    public static Vector3 BackViewSpeedNormalizer
    {
        get
        {
            // BackView also scales depth by the distance between enemy spawn and enemy limit,
            // since movement along Z is possible in that view.
            return new Vector3(Mathf.Abs(PlayAreaXMax - PlayAreaXMin) / 100f,
                Mathf.Abs(PlayAreaYMax - PlayAreaYMin) / 100f,
                Mathf.Abs(PlayAreaEnemyZSpawn - PlayAreaEnemyZLimit) / 100f);
        }
    }


    /// <summary>
    /// Artificially determines how which distance should be considered from the Reaches.
    /// </summary>
    public static float MinReach = 0 * Mathf.Min(0, 0);
    /// <summary>
    /// Evaluates to 120; MinReach evaluates to 0.
    /// </summary>
    public static float MaxReach = 12 * Mathf.Max(10, 10);

    /// <summary>
    /// Artificially determines bonus given by the shield whether the shield is damaged or not.
    /// </summary>
    public static float MinShieldEfficiency = -2;
    public static float MaxShieldEfficiency = 1;

    public static float EnemyApproachSpeedMultiplier = 1;

    public static PilotData CurrentPilot = null;
    public static AircraftData PlayerAircraftData { get; private set; } = null;
    private static View currentView = View.Transitioning;
    public static View NextFlightMode = View.Transitioning;

    public static List<Aircraft> InstancedAircrafts = new();
    public static List<EnemyInputHandler> InstancedEnemies = new();
    public static Material HitMaterial { get; private set; } = null;
    public static StatsStrings StatsDictionary { get; private set; } = null;
    public static ChoiceStrings ChoiceDictionary { get; private set; } = null;
    public static Sprite SpriteArrow { get; private set; } = null;
    public static GameObject PrefabArrow { get; private set; } = null;
    public static ViewData EndView { get; private set; } = null;
    /// <summary>
    /// Created when the class is first used, so every caller shares one PlayerControls instance.
    /// </summary>
    public static PlayerControls PlayerInput = new();
    public static Avatar SorakuAvatar { get; private set; } = null;
    public static float LevelBaseSpeed = 50.0f;

    /// <summary>
    /// Current view in which the user is playing which
    /// directs player's desired movement directions, shooting angles, 
    /// allied and enemies spawning points among other aspects of gameplay.
    /// </summary>
    public static View CurrentFlightMode
    {
        get
        {
            return currentView;
        }

        set
        {
            // The event fires on every assignment, even when the view does not change.
            currentView = value;
            CurrentViewChanged?.Invoke();
        }
    }

    private static bool resourcesLoaded = false;
    public static void LoadResources()
    {
        // Guard keeps repeated calls from reloading assets and from overwriting volumes or control
        // scheme already changed in this session.
        if (resourcesLoaded)
        {
            return;
        }

        // Resources and data are loaded only if they haven't been initialized.
        AvatarListDB = Resources.Load<AvatarList>("General/AvatarList");
        AircraftFamilyDB = Resources.Load<ShipFamilyList>("Aircraft/FamilyList");
        AircraftPartsDB = Resources.Load<ShipPartList>("Aircraft/AircraftPartsList");

        ArcadeStages = Resources.Load<StageList>("Arcade/ArcadeStages");

        AdventureAircraftsDB = Resources.Load<AircraftDataList>("Adventure/AircraftList");
        AdventureStagesDB = Resources.Load<StageList>("Adventure/StageList");
        AdventureStartStagesDB = Resources.Load<StartingStageList>("Adventure/StartStageList");

        ArcadeAircraftsDB = Resources.Load<AircraftDataList>("Arcade/AircraftList");
        TutorialDB = Resources.Load<Tutorial>("TutorialData");
        GameDifficultiesDB = Resources.Load<GameDifficultyList>("Arcade/ArcadeDifficultyList");

        PlayerAircraftData = Resources.Load<AircraftData>("Aircraft/PlayerAircraftData");
        CurrentRunData = Resources.Load<RunData>("General/CurrentRunData");

        HitMaterial = Resources.Load<Material>("Materials/HitMaterial");
        SorakuAvatar = Resources.Load<Avatar>("SorakuAvatar");
        StatsDictionary = Resources.Load<StatsStrings>("StatsDictionary");
        ChoiceDictionary = Resources.Load<ChoiceStrings>("ChoiceDictionary");
        PrefabArrow = Resources.Load<GameObject>("Prefabs/Arrow");
        EndView = Resources.Load<ViewData>("EndView");

        // Each preference is written with the current default only when absent, so the reads below
        // always find a key and a first run stores the defaults.
        if (!PlayerPrefs.HasKey(PlayerPrefBgmVolume))
        {
            PlayerPrefs.SetFloat(PlayerPrefBgmVolume, BgmVolume);
            PlayerPrefs.Save();
        }

        if (!PlayerPrefs.HasKey(PlayerPrefSfxVolume))
        {
            PlayerPrefs.SetFloat(PlayerPrefSfxVolume, SfxVolume);
            PlayerPrefs.Save();
        }

        if (!PlayerPrefs.HasKey(PlayerPrefLocale))
        {
            // The locale key is only created here; it is not read in this method.
            PlayerPrefs.SetString(PlayerPrefLocale, "");
            PlayerPrefs.Save();
        }

        if (!PlayerPrefs.HasKey(PlayerPrefQuality))
        {
            PlayerPrefs.SetInt(PlayerPrefQuality, QualitySettings.GetQualityLevel());
            PlayerPrefs.Save();
        }

        if (!PlayerPrefs.HasKey(PlayerPrefControlScheme))
        {
            PlayerPrefs.SetString(PlayerPrefControlScheme, ActiveControlScheme);
            PlayerPrefs.Save();
        }

        // Reading through the properties fires the volume changed events, so listeners subscribed
        // before loading pick up the stored values.
        BgmVolume = PlayerPrefs.GetFloat(PlayerPrefBgmVolume);
        SfxVolume = PlayerPrefs.GetFloat(PlayerPrefSfxVolume);
        ActiveControlScheme = PlayerPrefs.GetString(PlayerPrefControlScheme);

        // Runs after the databases are loaded, in case it reads them.
        AircraftWeaponData.InitializeParameters();
        resourcesLoaded = true;
    }

    public static IEnumerator CloseGame()
    {
        // Waits for the confirm sound to finish plus half a second; without an AudioManager the
        // wait is only 0.5 seconds. The BGM fades over half that time.
        float quitTime = (AudioManager.Instance?.ConfirmSFX.length ?? 0) + 0.5f;

        // Fade out BGM
        AudioManager.Instance?.FadeBGM(0.0f, quitTime / 2.0f);

        // Wait for close and exit game
        yield return new WaitForSecondsRealtime(quitTime);
        Application.Quit();
    }

    /// <summary>
    /// Converts a Vector2 to a Vector3 depending on the view in which the player is.
    /// Is used to apply the same input of the player but having in mind how the controls are interpreted in each view.
    /// </summary>
    /// <param name="input">Input vector to be converted depending on current view.</param>
    /// <returns>Vector depending on Yaw, Pitch, and Roll based on desired input and current camera view.</returns>
    public static Vector3 V3FromV2BasedOnView(Vector2 input)
    {
        if (CurrentFlightMode == View.TopView)
        {
            // Stick up moves the aircraft forward along Z in TopView, up along Y in SideView and
            // BackView. Example: input (1, 0.5) gives (1, 0, 0.5) in TopView, (0, 0.5, 1) in
            // SideView, (1, 0.5, 0) in BackView.
            return new Vector3(input.x, 0, input.y);
        }
        else if (CurrentFlightMode == View.SideView)
        {
            return new Vector3(0, input.y, input.x);
        }
        else if(CurrentFlightMode == View.BackView)
        {
            return new Vector3(input.x, input.y, 0);
        }

        // Transitioning, or any view without a branch, yields no movement.
        return Vector3.zero;
    }

    /// <summary>
    /// Converts a Vector3 to a Vector2 depending on the view in which the player is.
    /// Is used to convert the calculated Input Velocity to be clamped in a 2D space.
    /// </summary>
    /// <param name="input">Velocity of the player's input.</param>
    /// <returns>Vector2 depending on the desired view.</returns>
    public static Vector2 V2FromV3BasedOnView(Vector3 input)
    {
        if (CurrentFlightMode == View.TopView)
        {
            // Inverse of the single-argument V3FromV2BasedOnView for the same view, so the two
            // round-trip a planar vector.
            return new Vector2(input.x, input.z);
        }
        else if (CurrentFlightMode == View.SideView)
        {
            return new Vector2(input.z, input.y);
        }
        else if(CurrentFlightMode == View.BackView)
        {
            return new Vector2(input.x, input.y);
        }

        // Vector3.zero converts implicitly to a Vector2 zero here.
        return Vector3.zero;
    }

    /// <summary>
    /// Creates a Vector3 from 3 other two dimensional vectors depending on current flight mode.
    /// </summary>
    /// <param name="inputTopDown">Input to be applied for Top View flight mode.</param>
    /// <param name="inputSideView">Input to be applied for Side View flight mode.</param>
    /// <param name="inputBackView">Input to be applied for Back View flight mode.</param>
    /// <returns>A Vector3 from 3 other two dimensional vectors depending on current flight mode.</returns>
    public static Vector3 V3FromV2BasedOnView(Vector2 inputTopDown, Vector2 inputSideView, Vector2 inputBackView)
    {
        if (CurrentFlightMode == View.TopView)
        {
            return new Vector3(inputTopDown.x, 0, inputTopDown.y);
        }
        else if (CurrentFlightMode == View.SideView)
        {
            return new Vector3(0, inputSideView.y, inputSideView.x);
        }
        else if(CurrentFlightMode == View.BackView)
        {
            return new Vector3(inputBackView.x, inputBackView.y, 0);
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Outputs a Vector2 depending on current flight mode given 3 other two dimensional vectors.
    /// </summary>
    /// <param name="inputTopDown">Two dimensional vector for Top Down flight mode.</param>
    /// <param name="inputSideView">Two dimensional vector for Side View flight mode.</param>
    /// <param name="inputBackView">Two dimensional vector for Back View flight mode.</param>
    /// <returns>A two dimensional vector depending on current flight mode.</returns>
    public static Vector2 V2BasedOnView(Vector2 inputTopDown, Vector2 inputSideView, Vector2 inputBackView)
    {
        if (CurrentFlightMode == View.TopView)
        {
            return inputTopDown;
        }
        else if (CurrentFlightMode == View.SideView)
        {
            return inputSideView;
        }
        else if(CurrentFlightMode == View.BackView)
        {
            return inputBackView;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Outputs the given three dimensional vector correctly reinterpreted depending on current flight mode.
    /// </summary>
    /// <param name="input">Input three dimensional vector to be converted into a different orientation depending on current flight mode.</param>
    /// <returns>A three dimensional vector converted to current flight mode wil all component axes correctly based on desired view.</returns>
    public static Vector3 V3BasedOnView(Vector3 input)
    {
        if (CurrentFlightMode == View.TopView)
        {
            // TopView and SideView swap axes so that the returned vector is expressed in that
            // view's layout; BackView keeps the input unchanged.
            return new Vector3(input.x, input.z, input.y);
        }
        else if (CurrentFlightMode == View.SideView)
        {
            return new Vector3(input.z, input.y, input.x);
        }
        else if(CurrentFlightMode == View.BackView)
        {
            return new Vector3(input.x, input.y, input.z);
        }

        // While transitioning, the input is converted for the upcoming flight mode

        if (NextFlightMode == View.TopView)
        {
            return new Vector3(input.x, input.z, input.y);
        }
        else if (NextFlightMode == View.SideView)
        {
            return new Vector3(input.z, input.y, input.x);
        }
        else if(NextFlightMode == View.BackView)
        {
            return new Vector3(input.x, input.y, input.z);
        }
        
        return Vector3.zero;
    }

    /// <summary>
    /// Function to transform a Vector3 into a new orientation depending on current flight mode.
    /// </summary>
    /// <param name="inputTopDown">Three dimensional vector just for TopDown flight mode.</param>
    /// <param name="inputSideView">Three dimensional vector just for SideView flight mode.</param>
    /// <param name="inputBackView">Three dimensional vector just for BackView flight mode.</param>
    /// <returns>A three dimensional vector converted expressing values for current flight mode.</returns>
    public static Vector3 V3BasedOnView(Vector3 inputTopDown, Vector3 inputSideView, Vector3 inputBackView)
    {
        if (CurrentFlightMode == View.TopView)
        {
            return inputTopDown;
        }
        else if (CurrentFlightMode == View.SideView)
        {
            return inputSideView;
        }
        else if(CurrentFlightMode == View.BackView)
        {
            return inputBackView;
        }

        if (NextFlightMode == View.TopView)
        {
            return inputTopDown;
        }
        else if (NextFlightMode == View.SideView)
        {
            return inputSideView;
        }
        else if(NextFlightMode == View.BackView)
        {
            return inputBackView;
        }
        
        return Vector3.zero;
    }

    /// <summary>
    /// Replaces the control tags and with the specified sprites for current control scheme in given string.
    /// </summary>
    /// <param name="text">Original text to replace sprites for.</param>
    /// <param name="separator">Separator placed between the sprites of each binding.</param>
    /// <returns>New output text with sprites inside tags.</returns>
    public static string ReplaceWildcards(string text, string separator = ", ")
    {
        // Each tag is replaced only when present; a tag missing from the text costs no binding
        // lookup. A tag with no binding for the active scheme is replaced with an empty string.
        string newtext = text;

        // Tags are matched by exact, case-sensitive text, so help texts must spell them exactly as
        // below.
        if (newtext.Contains("[ActStageMove]"))
        {
            var sprChange = SetSprites(GameCore.PlayerInput.Level.Move, separator);
            newtext = newtext.Replace("[ActStageMove]", sprChange);
        }

        if (newtext.Contains("[ActMenuMoveUp]"))
        {
            var sprChange = SetSprites(GameCore.PlayerInput.Menu.Move, separator, GameCore.Restrictions.Up);
            newtext = newtext.Replace("[ActMenuMoveUp]", sprChange);
        }

        if (newtext.Contains("[ActMenuMoveDown]"))
        {
            var sprChange = SetSprites(GameCore.PlayerInput.Menu.Move, separator, GameCore.Restrictions.Down);
            newtext = newtext.Replace("[ActMenuMoveDown]", sprChange);
        }

        if (newtext.Contains("[ActMenuMoveLeft]"))
        {
            var sprChange = SetSprites(GameCore.PlayerInput.Menu.Move, separator, GameCore.Restrictions.Left);
            newtext = newtext.Replace("[ActMenuMoveLeft]", sprChange);
        }

        if (newtext.Contains("[ActMenuMoveRight]"))
        {
            var sprChange = SetSprites(GameCore.PlayerInput.Menu.Move, separator, GameCore.Restrictions.Right);
            newtext = newtext.Replace("[ActMenuMoveRight]", sprChange);
        }

        if (newtext.Contains("[ActMenuConfirm]"))
        {
            var sprChange = SetSprites(GameCore.PlayerInput.Menu.Confirm, separator);
            newtext = newtext.Replace("[ActMenuConfirm]", sprChange);
        }

        if (newtext.Contains("[ActMenuCancel]"))
        {
            var sprChange = SetSprites(GameCore.PlayerInput.Menu.Cancel, separator);
            newtext = newtext.Replace("[ActMenuCancel]", sprChange);
        }

        if (newtext.Contains("[ActMenuDelete]"))
        {
            var sprChange = SetSprites(GameCore.PlayerInput.Menu.Delete, separator);
            newtext = newtext.Replace("[ActMenuDelete]", sprChange);
        }

        if (newtext.Contains("[ActMenuInfo]"))
        {
            var sprChange = SetSprites(GameCore.PlayerInput.Menu.Info, separator);
            newtext = newtext.Replace("[ActMenuInfo]", sprChange);
        }

        if (newtext.Contains("[ActMenuSetActive]"))
        {
            var sprChange = SetSprites(GameCore.PlayerInput.Menu.SetActive, separator);
            newtext = newtext.Replace("[ActMenuSetActive]", sprChange);
        }

        if (newtext.Contains("[ActPrimFire]"))
        {
            var sprChange = SetSprites(GameCore.PlayerInput.Level.PrimaryFire, separator);
            newtext = newtext.Replace("[ActPrimFire]", sprChange);
        }

        if (newtext.Contains("[ActSecFire]"))
        {
            var sprChange = SetSprites(GameCore.PlayerInput.Level.SecondaryFire, separator);
            newtext = newtext.Replace("[ActSecFire]", sprChange);
        }

        if (newtext.Contains("[ActAutoFire]"))
        {
            var sprChange = SetSprites(GameCore.PlayerInput.Level.ToggleAutoFire, separator);
            newtext = newtext.Replace("[ActAutoFire]", sprChange);
        }

        if (newtext.Contains("[ActEvaShield]"))
        {
            var sprChange = SetSprites(GameCore.PlayerInput.Level.ShieldEvasion, separator);
            newtext = newtext.Replace("[ActEvaShield]", sprChange);
        }

        if (newtext.Contains("[ActSpecial]"))
        {
            var sprChange = SetSprites(GameCore.PlayerInput.Level.SpecialFire, separator);
            newtext = newtext.Replace("[ActSpecial]", sprChange);
        }

        if (newtext.Contains("[ActCloseMessage]"))
        {
            var sprChange = SetSprites(GameCore.PlayerInput.Menu.CloseMessage, separator);
            newtext = newtext.Replace("[ActCloseMessage]", sprChange);
        }

        return newtext;
    }

    public static string SetSprites(InputAction action, string separator, GameCore.Restrictions restriction = GameCore.Restrictions.None)
    {
        // Returns the sprite tags of every binding of the action that fits the active control
        // scheme and the restriction, joined by the separator.
        string finaltxt = "";

        // The composite header binding has an empty path for a device, so it never matches the
        // device check and adds no sprite.
        foreach (InputBinding i in action.bindings)
        {
            string text = "";

            // Restrictions only filter parts of a composite; a binding that is not part of a
            // composite always passes, so a restricted tag still shows every plain binding of the
            // action.
            if (restriction != GameCore.Restrictions.None && i.isPartOfComposite &&
               ((restriction == GameCore.Restrictions.Up && i.name != "up") ||
               (restriction == GameCore.Restrictions.Down && i.name != "down") ||
               (restriction == GameCore.Restrictions.Left && i.name != "left") ||
               (restriction == GameCore.Restrictions.Right && i.name != "right") ||
               ((i.name == "up" || i.name == "down") && restriction == GameCore.Restrictions.Horizontal) ||
               ((i.name == "left" || i.name == "right") && restriction == GameCore.Restrictions.Vertical)))
            {
                continue;
            }

            foreach (var device in GameCore.SupportedDevices)
            {
                // A binding matches only when its groups list contains the active scheme as a
                // whole entry; appending ";" to both sides stops "Keyboard" from matching inside
                // "KeyboardMouse". Example: groups "KeyboardMouse;Gamepad" becomes
                // "KeyboardMouse;Gamepad;", which contains "Gamepad;" but not "Keyboard;".
                if (i.groups != null && (i.groups + ";").Contains(GameCore.ActiveControlScheme + ";") && i.path.Contains("<"+device+">"))
                {
                    // Builds a TextMeshPro sprite tag from the binding path, so the sprite asset
                    // must be named "UI" plus the device and hold sprites named device_control.
                    // Example: "<Keyboard>/space" becomes sprite asset "UIKeyboard", sprite
                    // "Keyboard_space".
                    text = $"<sprite=\"UI{device}\" name=\"{i.path.Replace("<" + device + ">/", device + "_")}\">";
                    finaltxt += separator + text;
                }
            }
        }

        if(finaltxt != "")
        {
            // Every sprite is added with a leading separator, so the first one is cut off here; an
            // empty result (no binding for the active scheme) is returned as "" without cutting.
            finaltxt = finaltxt.Substring(separator.Length);       
        }

        return finaltxt;
    }
}

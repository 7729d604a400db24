/*
 * Asset describing one stage wave or scripted event: a start condition, an event Type that selects
 * which of the field groups below applies, and an end condition. LevelStats keeps these in its
 * Waves array. CoWaves let other events start alongside this one after an offset. Spawns, view and
 * speed changes, messages, input flags, equipment changes and scripts all share this one asset, so
 * the fields that belong to other types are left unused.
 */
using static GameCore;
using UnityEngine;
using UnityEngine.Localization;

[CreateAssetMenu(menuName = "ScriptableObjects/StageEvent")]
public class StageEvent : ScriptableObject
{
    #region Enums

    /// <summary>
    /// Unity saves these enum fields by integer value, so each member must keep its position or
    /// existing assets change meaning.
    /// </summary>
    public enum EventType { None, Spawn, UNUSED, ChangeView, ChangeSpeed, DisplayMessage, DisablePlayerInput, EnablePlayerInput, ResetPlayerPosition, GivePlayerImmortality, RemovePlayerImmortality, FullHealPlayer, SetPlayerEquipment, RunScript }
    public enum EndConditions { None, AllElementsSpawned, AllEnemiesDefeated, AllElementsDespawned, MessagePanelClosed, PlayerMovedCertainDistance, Time }
    public enum StartConditions { Always, PlayerHealthFull, PlayerHealthNotFull, Difficulty }

    /// <summary>
    /// Each value is a single bit, so several actions combine in one field; for example, Move |
    /// PrimaryFire is 12.
    /// </summary>
    [System.Serializable]
    [System.Flags]
    public enum PlayerInputActions
    {
        // If an action is set to 1, it becomes disabled
        Pause = 1,
        ToggleAutoFire = 2,
        Move = 4,
        PrimaryFire = 8,
        SecondaryFire = 16,
        Evasion_Shield = 32,
        SpecialAction = 64,
    }

    public enum MessageUsers { Player, Soraku }

    #endregion

    #region Serialized Fields

    public StartConditions StartCondition;
    public GameDifficulty[] Difficulties;
    public EventType Type;

    // Vars required only for spawning enemies
    public EntityData Entity;
    public int EntitiesSpawnTimes;
    public Spawnling[] SpawnList;
    public int EntitiesSpawnQuantity;
    public float EntitiesSpawnInterval;
    public SpawnMode EntitiesSpawnPosition;
    public MoveMode EntityMovement;
    public PrimaryFireMode PrimaryFire;
    public SecondaryFireMode SecondaryFire;
    public ShieldMode ShieldMode;
    public EvasionMode EvasionMode;
    public SpecialMode SpecialMode;

    public float WaitBeforeChange;
    public ViewData NewViewData;
    public View NewView;
    public Vector3 NewCameraPosition;
    public Vector3 NewCameraRotation;
    public float AlterViewTime;

    public float NewSpeed;
    public bool IsNewSpeedRelative;
    public float ChangeSpeedTime;

    public LocalizedString[] Messages;
    public MessageUsers MessageUser;

    public PlayerInputActions PlayerInputAction;

    // Vars required only when changing equipment
    public GameCore.EquipmentSlot SlotToSet;
    public AircraftPartData EquipToSet;

    // Only required for script events
    public StageEventScript.Scripts Script;

    public EndConditions EndCondition;
    public float PlayerDistanceRequired;
    public float TimeToEnd;

    public CoWave[] CoWaves;

    #endregion
}

/// <summary>
/// One entry of SpawnList, which bundles spawn settings for each entity so one event can spawn
/// several kinds of entity.
/// </summary>
[System.Serializable]
public class Spawnling
{
    public EntityData Entity;
    public int Quantity;
    public float Interval;
    public SpawnMode SpawnPosition;
    public MoveMode EntityMovement;
    public PrimaryFireMode PrimaryFire;
}

/// <summary>
/// Links another StageEvent that runs alongside the event holding it.
/// </summary>
[System.Serializable]
public class CoWave
{
    public StageEvent Wave;
    /// <summary>
    /// The time to wait before the co-wave starts after the main wave has started.
    /// Set to 0 to start both waves simultaneously.
    /// </summary>
    public float OffsetTime;
}

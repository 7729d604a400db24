using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>Shared steps in GameLevel (scene 4): reaching a stage with the player in control and getting through its end.</summary>
public abstract partial class GameTest
{
    protected static LevelManager Level => UnityEngine.Object.FindObjectOfType<LevelManager>();
    protected static GameCore.StageStates StageState => Level.StageState;
    protected static Aircraft PlayerAircraft => UnityEngine.Object.FindObjectOfType<PlayerInputHandler>()?.GetComponent<Aircraft>();
    protected static Health PlayerHealth => PlayerAircraft.GetComponent<Health>();
    protected static AircraftBody PlayerBody => PlayerAircraft.GetComponentInChildren<AircraftBody>();
    protected static RunData Run => GameCore.CurrentRunData;

    /// <summary>Runs frames until the condition holds, for at most that much game time (frames, as panels stop the clock).</summary>
    protected static bool WaitUntil(Func<bool> condition, float seconds)
    {
        for (int i = 0; i < seconds * 60 && !condition(); i++) EngineHost.Frame();
        return condition();
    }

    /// <summary>Fresh boot to an arcade run (Hornet; Easy, or 1 Hard) through the menus; returns once the player has flown in and has control.</summary>
    protected static void StartStage(int difficulty = 0)
    {
        StartArcadeRun(0, difficulty);
        Assert.Equal(GameCore.Scenes.GameLevel, Scene);
        WaitForControl();
    }

    /// <summary>Waits for the last wave to end and for the tally to finish: the power-up panel (stage with a next one) or the menu.</summary>
    protected static void FinishStage()
    {
        Assert.True(WaitUntil(() => StageState == GameCore.StageStates.LevelCompleted, 90), "the stage did not end");
        Assert.True(WaitUntil(() => UnityEngine.Object.FindObjectOfType<UIPowerUpCard>() != null
            || UnityEngine.Object.FindObjectOfType<LevelMenuNavigator>() != null, 20), "no power-ups nor menu after the tally");
        Wait(0.5f);
    }

    /// <summary>In the power-up panel: moves right to the card selling that part (the stat bars in a card are stops too).</summary>
    protected static UIPowerUpCard SelectCard(string partName)
    {
        for (int i = 0; i < 80 && !Screen.Contains("> " + partName + "\n"); i++) Press("rightArrow");
        Assert.Contains("> " + partName + "\n", Screen);
        return EventSystem.current.currentSelectedGameObject.GetComponentInParent<UIPowerUpCard>();
    }

    /// <summary>Waits for the stage to run with the player in control.</summary>
    protected static void WaitForControl() =>
        Assert.True(WaitUntil(() => StageState == GameCore.StageStates.GameRunning, 10), "the player never took control");

    /// <summary>In the power-up panel: clicks the cards selling those parts, in turn.</summary>
    protected static void BuyCards(params string[] parts)
    {
        foreach (var part in parts) { SelectCard(part); Press("enter"); }
    }

    /// <summary>In the power-up panel: buys the cards named, closes the panel and picks Next stage.</summary>
    protected static void BuyCardsAndGoOn(params string[] buy)
    {
        BuyCards(buy);
        Press("escape");
        Wait(0.5f);
        ChooseInMenu("Next stage");
    }

    /// <summary>Plays stage 1 without touching the controls, buys the cards named and goes on to stage 2.</summary>
    protected static void PlayFirstStageAndGoOn(params string[] buy)
    {
        StartStage();
        FinishStage();
        BuyCardsAndGoOn(buy);
        WaitForControl();
    }
}

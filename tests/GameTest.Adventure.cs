using Xunit;

/// <summary>Shared steps on the adventure map (scene 5), with keys as a player presses them, for the tests of this
/// scene and of the Workshop (6) and Inventory (7) reached from its pause menu.</summary>
public abstract partial class GameTest
{
    /// <summary>The map's navigation prompt: shown once the player can move, pick a stage or open the pause menu.</summary>
    protected const string MapPrompt = "[escape]: Open menu";

    /// <summary>Fresh boot to a new adventure (that aircraft of Adventure/AircraftList and difficulty) on the map, the
    /// first-visit help tour declined: the player can move. Returns the pilot's AdventureData.</summary>
    protected static AdventureData EnterAdventureMap(int aircraft = 0, int difficulty = 0)
    {
        var data = StartAdventure(aircraft, difficulty);
        Assert.Equal(GameCore.Scenes.AdventureMap, Scene);
        PressEnterUntilShown(GameCore.ChoiceDictionary.AdventureHelpRequest.GetLocalizedString());
        AnswerChoice(false);
        Wait(0.5f);
        Assert.Contains(MapPrompt, Screen);
        return data;
    }

    /// <summary>On the map with the player moving: escape opens the pause menu, Resume selected.</summary>
    protected static void OpenAdventurePauseMenu()
    {
        Press("escape");
        Wait(0.3f);
        Assert.Contains("> Resume\n", Screen);
    }

    /// <summary>From the map's pause menu: moves down to the labelled button and clicks it, then lets the scene change.</summary>
    protected static void ChooseInAdventurePauseMenu(string label)
    {
        OpenAdventurePauseMenu();
        ChooseInMenu(label);
    }

    /// <summary>To the Workshop (6) through the map's pause menu; from a fresh boot (new adventure) unless already on the map.</summary>
    protected static AdventureData GoToWorkshop() => LeaveMapFor("Workshop", GameCore.Scenes.Workshop);

    /// <summary>To the Inventory (7) through the map's pause menu; from a fresh boot (new adventure) unless already on the map.</summary>
    protected static AdventureData GoToInventory() => LeaveMapFor("Inventory", GameCore.Scenes.Inventory);

    static AdventureData LeaveMapFor(string label, GameCore.Scenes scene)
    {
        if (Scene != GameCore.Scenes.AdventureMap) EnterAdventureMap();
        ChooseInAdventurePauseMenu(label);
        Assert.Equal(scene, Scene);
        return GameCore.CurrentPilot.AdventureData;
    }

    /// <summary>On the map: confirms the selected stage (GameLevel, 4), flies it to its end holding the primary fire
    /// (space) and nothing else, buys the power-up cards named, closes the power-ups and picks Next stage, which
    /// brings the run back to the map (5).</summary>
    protected static void PlayAdventureStage(params string[] buy)
    {
        Press("enter");
        Wait(1);
        Assert.Equal(GameCore.Scenes.GameLevel, Scene);
        WaitForControl();
        UnityEngine.InputSystem.Keyboard.current.Hold("space");
        FinishStage();
        UnityEngine.InputSystem.Keyboard.current.Release("space");
        BuyCardsAndGoOn(buy);
        Wait(0.5f);
        Assert.Equal(GameCore.Scenes.AdventureMap, Scene);
    }
}

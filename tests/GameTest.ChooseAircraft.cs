using Xunit;

/// <summary>Shared steps through MainMenu and ChooseAircraft (scene 3), with keys as a player presses them, for the
/// tests of this scene and of the scenes after it.</summary>
public abstract partial class GameTest
{
    /// <summary>Presses enter (ending the typing of a Soraku message, then closing it) until the screen shows the text.</summary>
    protected static void PressEnterUntilShown(string text, int maxPresses = 60)
    {
        for (int i = 0; i < maxPresses && !Screen.Contains(text); i++) { Press("enter"); Wait(0.1f); }
        Assert.Contains(text, Screen);
    }

    /// <summary>Answers the open Yes/No choice panel.</summary>
    protected static void AnswerChoice(bool yes)
    {
        Wait(0.3f);
        if (!yes) Press("downArrow");
        Press("enter");
        Wait(0.5f);
    }

    /// <summary>Waits for a first-visit help tour's question and answers Yes: the answer saves the tour's event key.</summary>
    protected static void TakeHelpTour(UnityEngine.Localization.LocalizedString request, int key)
    {
        PressEnterUntilShown(request.GetLocalizedString());
        Assert.False(Saved.CheckKey(key));
        AnswerChoice(true);
        Assert.True(Saved.CheckKey(key));
    }

    /// <summary>Moves down the open menu until the labelled item is selected.</summary>
    protected static void MoveTo(string label)
    {
        for (int i = 0; i < 9 && !Screen.Contains("> " + label + "\n"); i++) Press("downArrow");
        Assert.Contains("> " + label + "\n", Screen);
    }

    /// <summary>Moves down the open menu to the labelled button, clicks it and lets a second go by.</summary>
    protected static void ChooseInMenu(string label)
    {
        MoveTo(label);
        Press("enter");
        Wait(1);
    }

    /// <summary>From a fresh boot: creates a pilot and answers MainMenu's first-start tutorial offer (No: the menu takes input).</summary>
    protected static void EnterMainMenu(string pilot = "Ace", bool tutorial = false)
    {
        CreatePilot(pilot);
        PressEnterUntilShown(GameCore.ChoiceDictionary.StartTutorialRequest.GetLocalizedString());
        AnswerChoice(tutorial);
    }

    /// <summary>From a fresh boot: a pilot in MainMenu (no tutorial) picks Arcade Mode or New Adventure and lands in
    /// ChooseAircraft; on this first visit the help tour is declined unless takeTour.</summary>
    protected static void EnterChooseAircraft(bool adventure = false, string pilot = "Ace", bool takeTour = false)
    {
        EnterMainMenu(pilot);
        ChooseInMenu(adventure ? "New Adventure" : "Arcade Mode");
        Assert.Equal(GameCore.Scenes.ChooseAircraft, Scene);
        if (takeTour) return;
        PressEnterUntilShown(GameCore.ChoiceDictionary.ChooseAircraftHelpRequest.GetLocalizedString());
        AnswerChoice(false);
        Wait(0.5f);
    }

    /// <summary>In ChooseAircraft: moves right to the aircraft at that index, confirms it and picks the difficulty at
    /// that index of the difficulty menu (0 Easy, 1 Hard), which starts the run.</summary>
    protected static void PickAircraftAndDifficulty(int aircraft, int difficulty)
    {
        for (int i = 0; i < aircraft; i++) { Press("rightArrow"); Wait(0.5f); }
        Press("enter");
        Wait(0.3f);
        for (int i = 0; i < difficulty; i++) Press("downArrow");
        Press("enter");
    }

    /// <summary>Fresh boot to an arcade run with that aircraft of Arcade/AircraftList and that difficulty: GameLevel (4).</summary>
    protected static void StartArcadeRun(int aircraft = 0, int difficulty = 0)
    {
        EnterChooseAircraft();
        PickAircraftAndDifficulty(aircraft, difficulty);
        Wait(1);
    }

    /// <summary>Fresh boot to a new adventure with that aircraft of Adventure/AircraftList and that difficulty: the
    /// AdventureData is saved in pilotdata.json and AdventureMap (5) is loaded.</summary>
    protected static AdventureData StartAdventure(int aircraft = 0, int difficulty = 0)
    {
        EnterChooseAircraft(adventure: true);
        PickAircraftAndDifficulty(aircraft, difficulty);
        Wait(1);
        return GameCore.CurrentPilot.AdventureData;
    }
}

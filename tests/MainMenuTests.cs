/*
 * Drives the main menu by keys the way a player would and checks where each choice leads. It
 * covers the first-start welcome and tutorial offer for a new pilot, and Arcade Mode and New
 * Adventure setting GameCore.ChooseAircraftMode before the aircraft scene. It also covers Continue
 * Adventure doing nothing without adventure data, the ranking read from saved records, and Change
 * Pilot. Several tests relaunch and reload the pilot, so the next start sees only what was written
 * to disk, such as Saved.EventKeys or the record list.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

/// <summary>The main menu and the arcade ranking, reached from the pilot menu.</summary>
public class MainMenuTests : GameTest
{
    [Fact]
    public void FirstStartWelcomesANewPilotOnce()
    {
        CreatePilot("Ace");
        Wait(1.6f);
        Assert.Contains("Soraku", Screen);
        // After 1.6 s the speaker's name is up but the end of the sentence is not, so the first
        // enter completes the typing rather than closing the message.
        Assert.DoesNotContain("first flights.", Screen); // still typing
        Press("enter");
        Assert.Contains("Welcome aboard, pilot! I'm Soraku, and I'll be guiding you through your first flights.", Screen);
        Press("enter"); Wait(0.1f);
        Press("enter"); Press("enter"); Wait(0.6f);
        Assert.Contains(GameCore.ChoiceDictionary.StartTutorialRequest.GetLocalizedString(), Screen);
        AnswerChoice(false);
        Assert.Contains("> Arcade Mode", Screen);
        // Declining the tutorial still sets the first event key, which is why the relaunch below
        // shows no welcome.
        Assert.True(Saved.EventKeys[0]);

        RelaunchAndLoadPilot();
        Wait(3);
        Assert.DoesNotContain("Soraku", Screen);
        Assert.Contains("> Arcade Mode", Screen);
    }

    [Fact]
    public void ArcadeModeGoesToChooseAircraft()
    {
        EnterMainMenu();
        // Set to the other mode first, so the assertion proves the menu choice writes Arcade
        // rather than finding it already there.
        GameCore.ChooseAircraftMode = GameCore.ChooseAircraftModes.Adventure;
        ChooseInMenu("Arcade Mode");
        Assert.Equal(GameCore.ChooseAircraftModes.Arcade, GameCore.ChooseAircraftMode);
        Assert.Equal(GameCore.Scenes.ChooseAircraft, Scene);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void NewAdventureGoesToChooseAircraftAskingBeforeOverwriting()
    {
        EnterAdventureMap(); // a new adventure (with nothing to overwrite, then the aircraft choice)
        ChooseInAdventurePauseMenu("Main menu");
        ChooseInMenu("New Adventure");
        Assert.Contains(GameCore.ChoiceDictionary.OverwriteAdventureDataRequest.GetLocalizedString(), Screen);
        AnswerChoice(false);
        Assert.Equal(GameCore.Scenes.MainMenu, Scene);
        // Preset to Arcade for the same reason: only answering yes should switch it to Adventure.
        GameCore.ChooseAircraftMode = GameCore.ChooseAircraftModes.Arcade;
        ChooseInMenu("New Adventure");
        AnswerChoice(true);
        Wait(0.5f);
        Assert.Equal((GameCore.Scenes.ChooseAircraft, GameCore.ChooseAircraftModes.Adventure), (Scene, GameCore.ChooseAircraftMode));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ContinueAdventureOnlyWithAdventureData()
    {
        EnterMainMenu();
        // Relaunching leaves a saved pilot with no adventure, so the choice must be ignored
        // without an error and leave the cursor where it was.
        RelaunchAndLoadPilot(); // a saved pilot without an adventure
        ChooseInMenu("Continue Adventure");
        Assert.Empty(EngineHost.Errors);
        Assert.Equal(GameCore.Scenes.MainMenu, Scene);
        Assert.Contains("> Continue Adventure", Screen); // the menu still takes input
    }

    [Fact]
    public void RankingListsTheRecordsOfAnEarlierRunBestFirst()
    {
        EnterMainMenu();
        ChooseInMenu("Ranking");
        Assert.Equal(GameCore.Scenes.ArcadeRanking, Scene);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<UIRecordData>()); // no recorddata.json
        Press("escape"); Wait(1);
        Assert.Equal(GameCore.Scenes.MainMenu, Scene);

        var difficulties = GameCore.GameDifficultiesDB.List;
        var avatars = GameCore.AvatarListDB.Avatars;
        var records = RecordDataList.Load();
        // Bob (500, first difficulty and avatar, level 1) and Cy (900, second ones, level 2) are
        // written worse-first, so the ranking itself must sort them.
        foreach (var (name, score, i) in new[] { ("Bob", 500, 0), ("Cy", 900, 1) })
            records.AddRecord(new RecordData { Pilot = new PilotData { Name = name, AvatarID = avatars[i].ID }, AicraftName = "Jet" + i,
                Score = score, Difficulty = difficulties[i].ID, LevelCompleted = i + 1, Date = new DateAndTime(new DateTime(2025, 5, 1 + i, 12, 0, 0)) });
        RecordDataList.Save(records);

        RelaunchAndLoadPilot();
        ChooseInMenu("Ranking");
        string s = Screen;
        var rows = UnityEngine.Object.FindObjectsOfType<UIRecordData>();
        Assert.Equal(2, rows.Length);
        // Each row prints name, aircraft, level completed and difficulty name on indented lines,
        // and Cy's row must come above Bob's.
        Assert.True(s.IndexOf("Cy\n  Jet1\n  2\n  " + difficulties[1].Name.GetLocalizedString() + "\n") < s.IndexOf("Bob\n  Jet0\n  1\n  " + difficulties[0].Name.GetLocalizedString() + "\n"));
        Assert.True(s.IndexOf("900") < s.IndexOf("500"));
        Assert.Equal(avatars[1].Icon.name, rows[0].GetComponentInChildren<Image>().sprite.name);

        var content = UnityEngine.Object.FindObjectOfType<ScrollRect>().content;
        // Holding the down arrow for half a second must move the list content upward, seen as a
        // positive anchored y.
        Keyboard.current.Hold("downArrow"); Wait(0.5f);
        Keyboard.current.Release("downArrow");
        Assert.True(content.anchoredPosition.y > 0);
        Press("escape"); Wait(1);
        Assert.Equal(GameCore.Scenes.MainMenu, Scene);
    }

    [Fact]
    public void ChangePilotGoesBackToThePilotMenuWithTheQuickIntro()
    {
        EnterMainMenu();
        ChooseInMenu("Change Pilot");
        Assert.Equal(GameCore.Scenes.PilotMenu, Scene);
        Wait(0.5f);
        Assert.Contains("> New Pilot", Screen);
    }
}

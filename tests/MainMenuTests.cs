using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The main menu (J7, J9-J13) and the arcade ranking, reached from the pilot menu.</summary>
public class MainMenuTests : GameTest
{
    static int Scene => SceneManager.GetActiveScene().buildIndex;

    /// <summary>Reads both first-start messages (enter ends the typing, enter again moves on) and answers the tutorial offer No.</summary>
    static void PassFirstStart()
    {
        Wait(1.6f);
        for (int i = 0; i < 2; i++) { Press("enter"); Press("enter"); Wait(0.1f); }
        Wait(0.6f);
        Press("downArrow");
        Press("enter");
        Wait(0.5f);
    }

    /// <summary>Moves down the menu to the labelled button and clicks it.</summary>
    static void Choose(string label)
    {
        for (int i = 0; i < 9 && !Screen.Contains("> " + label + "\n"); i++) Press("downArrow");
        Assert.Contains("> " + label + "\n", Screen);
        Press("enter");
        Wait(1);
    }

    /// <summary>The scene the game asked for: loaded, or refused by the engine while its layout does not exist yet.</summary>
    static void AssertSceneRequested(int index) =>
        Assert.True(Scene == index || EngineHost.Errors.Any(e => e.Contains($"Scene '{index}'")), $"scene {index} not requested");

    /// <summary>Gives the current pilot an adventure and saves it (as ChooseAircraft's StartAdventure does), then starts
    /// a new run and loads that pilot in the pilot menu.</summary>
    void RelaunchAndLoadPilot(bool withAdventure)
    {
        if (withAdventure)
        {
            GameCore.CurrentPilot.AdventureData = new AdventureData { Difficulty = "easy", Aircrafts = new List<AircraftBuildData> { new AircraftBuildData() } };
            PilotDataList.Update(GameCore.CurrentPilot);
        }
        Restart();
        BootToPilotMenu();
        Press("downArrow"); Press("enter"); Wait(0.5f);
        Press("enter"); Wait(1.5f);
        Assert.Equal(1, Scene);
    }

    [Fact]
    public void J7_FirstStartWelcomesANewPilotOnce()
    {
        CreatePilot("Ace");
        Wait(1.6f);
        Assert.Contains("Soraku", Screen);
        Assert.DoesNotContain("first flights.", Screen); // still typing
        Press("enter");
        Assert.Contains("Welcome aboard, pilot! I'm Soraku, and I'll be guiding you through your first flights.", Screen);
        Press("enter"); Wait(0.1f);
        Press("enter"); Press("enter"); Wait(0.6f);
        Assert.Contains(GameCore.ChoiceDictionary.StartTutorialRequest.GetLocalizedString(), Screen);
        Press("downArrow"); Press("enter"); Wait(0.5f);
        Assert.Contains("> Arcade Mode", Screen);
        Assert.True(PilotDataList.Load().List.Single().EventKeys[0]);

        RelaunchAndLoadPilot(false);
        Wait(3);
        Assert.DoesNotContain("Soraku", Screen);
        Assert.Contains("> Arcade Mode", Screen);
    }

    [Fact]
    public void J9_ArcadeModeGoesToChooseAircraft()
    {
        CreatePilot("Ace"); PassFirstStart();
        GameCore.ChooseAircraftMode = GameCore.ChooseAircraftModes.Adventure;
        Choose("Arcade Mode");
        Assert.Equal(GameCore.ChooseAircraftModes.Arcade, GameCore.ChooseAircraftMode);
        AssertSceneRequested(3);
    }

    [Fact]
    public void J10_NewAdventureGoesToChooseAircraftAskingBeforeOverwriting()
    {
        CreatePilot("Ace"); PassFirstStart();
        Choose("New Adventure"); // nothing to overwrite
        Assert.Equal(GameCore.ChooseAircraftModes.Adventure, GameCore.ChooseAircraftMode);
        AssertSceneRequested(3);

        RelaunchAndLoadPilot(true);
        Choose("New Adventure");
        Assert.Contains(GameCore.ChoiceDictionary.OverwriteAdventureDataRequest.GetLocalizedString(), Screen);
        Press("downArrow"); Press("enter"); Wait(0.5f); // No
        Assert.Equal(GameCore.ChooseAircraftModes.Arcade, GameCore.ChooseAircraftMode);
        Choose("New Adventure");
        Press("enter"); Wait(1); // Yes
        Assert.Equal(GameCore.ChooseAircraftModes.Adventure, GameCore.ChooseAircraftMode);
        AssertSceneRequested(3);
    }

    [Fact]
    public void J11_ContinueAdventureOnlyWithAdventureData()
    {
        CreatePilot("Ace"); PassFirstStart();
        RelaunchAndLoadPilot(false); // a saved pilot without an adventure
        Choose("Continue Adventure");
        Assert.Equal(1, Scene);
        Assert.Contains("> Continue Adventure", Screen);

        RelaunchAndLoadPilot(true);
        Choose("Continue Adventure");
        AssertSceneRequested(5);
    }

    [Fact]
    public void J12_RankingListsTheRecordsOfAnEarlierRunBestFirst()
    {
        CreatePilot("Ace"); PassFirstStart();
        Choose("Ranking");
        Assert.Equal(2, Scene);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<UIRecordData>()); // no recorddata.json
        Press("escape"); Wait(1);
        Assert.Equal(1, Scene);

        var difficulties = GameCore.GameDifficultiesDB.List;
        var avatars = GameCore.AvatarListDB.Avatars;
        var records = RecordDataList.Load();
        foreach (var (name, score, i) in new[] { ("Bob", 500, 0), ("Cy", 900, 1) })
            records.AddRecord(new RecordData { Pilot = new PilotData { Name = name, AvatarID = avatars[i].ID }, AicraftName = "Jet" + i,
                Score = score, Difficulty = difficulties[i].ID, LevelCompleted = i + 1, Date = new DateAndTime(new DateTime(2025, 5, 1 + i, 12, 0, 0)) });
        RecordDataList.Save(records);

        RelaunchAndLoadPilot(false);
        Choose("Ranking");
        string s = Screen;
        var rows = UnityEngine.Object.FindObjectsOfType<UIRecordData>();
        Assert.Equal(2, rows.Length);
        Assert.True(s.IndexOf("Cy\n  Jet1\n  2\n  " + difficulties[1].Name.GetLocalizedString() + "\n") < s.IndexOf("Bob\n  Jet0\n  1\n  " + difficulties[0].Name.GetLocalizedString() + "\n"));
        Assert.True(s.IndexOf("900") < s.IndexOf("500"));
        Assert.Equal(avatars[1].Icon.name, rows[0].GetComponentInChildren<Image>().sprite.name);

        var content = UnityEngine.Object.FindObjectOfType<ScrollRect>().content;
        Keyboard.current.Hold("downArrow"); Wait(0.5f);
        Keyboard.current.Release("downArrow");
        Assert.True(content.anchoredPosition.y > 0);
        Press("escape"); Wait(1);
        Assert.Equal(1, Scene);
    }

    [Fact]
    public void J13_ChangePilotGoesBackToThePilotMenuWithTheQuickIntro()
    {
        CreatePilot("Ace"); PassFirstStart();
        Choose("Change Pilot");
        Assert.Equal(0, Scene);
        Wait(0.5f);
        Assert.Contains("> New Pilot", Screen);
    }
}

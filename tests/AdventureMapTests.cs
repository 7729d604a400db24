/*
 * Drives the adventure map end to end through simulated key presses and menu choices. It then
 * checks both the live AdventureData held by the current pilot and the copy in the save. Each test
 * starts from EnterAdventureMap or StartAdventure, which yield the data object the map reads and
 * writes. Tests edit that object directly (unlocking stages, setting a best score, clearing a
 * stage's rewards) before pressing keys, and rely on the map reading it on each move. Moves are
 * followed by a 0.8-second wait so the map settles before indices, rotation and screen text are
 * read. Every test ends by asserting the engine host logged no errors.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The adventure map, reached through the menus as a player does.</summary>
public class AdventureMapTests : GameTest
{
    /// <summary>
    /// Single throws if the ID is absent or appears twice, so a renamed or duplicated stage fails
    /// at this lookup rather than at a later assertion.
    /// </summary>
    static StageStatusData Status(AdventureData data, string id) => data.StageStatuses.Single(s => s.StageID == id);

    [Fact]
    public void FirstVisitOffersTheHelpTourOnce()
    {
        // The tour is accepted on this first visit; the Continue Adventure visit at the end checks
        // that it is not offered a second time.
        StartAdventure();
        TakeHelpTour(GameCore.ChoiceDictionary.AdventureHelpRequest, GameCore.PilotEventKeyHelpAdventure);
        // The tour's pages are stepped through with enter until the last one, which names the
        // pause menu's entries; one more enter closes it.
        PressEnterUntilShown("Locked stages stay closed.");
        PressEnterUntilShown("opens the menu: workshop, inventory, main menu.");
        Press("enter");
        Wait(0.5f);
        Assert.Contains(MapPrompt, Screen);
        Assert.Contains("Iron Coast", Screen);

        // Leaving through the pause menu and coming back reloads the map scene; no "Yes" on screen
        // means the help request was not asked again.
        ChooseInAdventurePauseMenu("Main menu");
        ChooseInMenu("Continue Adventure");
        Wait(1);
        Assert.Equal(GameCore.Scenes.AdventureMap, Scene);
        Assert.DoesNotContain("Yes", Screen);
        Assert.Contains(MapPrompt, Screen);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void RewardsAfterAStageAreGrantedReportedAndSaved()
    {
        var data = EnterAdventureMap();
        // A score of 610 is enough for the S reward, so everything that reward holds is granted at
        // once.
        PlayAdventureStage("Bulwark Fuselage"); // score 610 (the fight and the no-retry bonus), 100 spent on a body level

        var report = Screen;
        // Report lines are matched as substrings with their newline-and-indent layout, e.g. the
        // old best 0 followed by the new 610, and the old rank "-" followed by S.
        foreach (var line in new[] { "Stage report", "0\n  610\n", "-\n  S\n", "Fusion gained\n  760\n", "Stage: Fortress Gate", "Body: Falcon Fuselage", "+1 Aircraft Slot", "+250 points" })
            Assert.Contains(line, report);
        Assert.Equal(610, Status(data, "adv-military-1").MaxScore);
        Assert.True(Status(data, "adv-military-2").Unlocked);
        // The granted mil-body-1 arrives at level 0, while the flown mil-body-2 carries the level
        // bought during the run into the inventory.
        Assert.Contains(data.InventoryItems, i => i.AircraftPartID == "mil-body-1" && i.Level == 0);
        Assert.Contains(data.InventoryItems, i => i.AircraftPartID == "mil-body-2" && i.Level == 1);
        // The aircraft slot reward brings the builds from one to two.
        Assert.Equal(2, data.Aircrafts.Count);
        // Trace: 610 earned minus 100 spent is 510, plus the 250-point reward gives 760, the same
        // value the report shows as fusion gained.
        Assert.Equal(510 + 250, data.Score);
        var saved = Saved.AdventureData;
        // The save already holds every new value while the report is still on screen.
        Assert.Equal((760, 2, 610, true), (saved.Score, saved.Aircrafts.Count, Status(saved, "adv-military-1").MaxScore, Status(saved, "adv-military-2").Unlocked));
        Assert.Contains(saved.InventoryItems, i => i.AircraftPartID == "mil-body-1");

        // The report and then the new-part screen each close on enter before the map reappears
        // with the new best and the ▲ mark.
        Press("enter"); Wait(1);
        Assert.DoesNotContain("Stage report", Screen);
        Assert.Contains("New part!\n  Falcon Fuselage\n  Level 0\n", Screen);
        Press("enter"); Wait(1);
        Assert.DoesNotContain("New part!", Screen);
        Assert.Contains("Best score\n  610\n", Screen);
        Assert.Contains("▲", Screen);
        Assert.Contains(MapPrompt, Screen);
        // The finished run is cleared, so nothing from it lingers once the player is back on the
        // map.
        Assert.False(GameCore.CurrentRunData.IsValid);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void AStageWithoutRewardsStillSavesItsBestAndFusionScore()
    {
        var data = EnterAdventureMap();
        // Clearing the loaded stage asset's reward list leaves nothing to grant, which isolates
        // the saving of the best score and the fusion score.
        Resources.Load<LevelStats>("Stages/Adventure/Military1").Rewards.Clear();
        PlayAdventureStage();
        int best = Status(data, "adv-military-1").MaxScore;
        Assert.True(best > 0 && data.Score > 0, $"best {best}, score {data.Score}");
        // Live and saved values are compared as pairs, so both must already agree right after the
        // stage.
        Assert.Equal((data.Score, best), (Saved.AdventureData.Score, Status(Saved.AdventureData, "adv-military-1").MaxScore));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ARewardWhoseMinimumEqualsTheOldBestIsGrantedOnABetterRun()
    {
        var data = EnterAdventureMap();
        // The S reward must still be granted when a run beats an old best that sits exactly on its
        // minimum; the report shows the rank moving from A to S, plus the 250 points.
        Status(data, "adv-military-1").MaxScore = 600; // an earlier run ended on the S reward's minimum
        PlayAdventureStage();
        Assert.Contains("A\n  S\n", Screen);
        Assert.Contains("+250 points", Screen);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void MovesBetweenUnlockedStagesAndAreas()
    {
        var data = EnterAdventureMap();
        Assert.True(Saved.CheckKey(GameCore.PilotEventKeyHelpAdventure)); // No saves the key too
        // Each direction is tried in turn from the start stage, and none of them may move the
        // selection.
        foreach (var key in new[] { "upArrow", "rightArrow", "leftArrow", "downArrow" }) { Press(key); Wait(0.8f); }
        Assert.Equal((0, 0), (data.AreaIndex, data.StageIndex)); // all locked around the start

        // Unlocking through the live data is enough for the next presses to move: up to stage 1 of
        // area 0, then down and right into area 1.
        Status(data, "adv-military-2").Unlocked = true;
        Status(data, "adv-space-1").Unlocked = true;
        Press("upArrow"); Wait(0.8f);
        Assert.Equal((0, 1), (data.AreaIndex, data.StageIndex));
        Assert.Contains("Fortress Gate", Screen);
        // A refused move keeps both indices unchanged.
        Press("rightArrow"); Wait(0.8f); // Star Foundry is locked
        Assert.Equal((0, 1), (data.AreaIndex, data.StageIndex));
        Press("downArrow"); Wait(0.8f);
        Press("rightArrow"); Wait(0.8f);
        Assert.Equal((1, 0), (data.AreaIndex, data.StageIndex));
        Assert.Contains("Orbit Line", Screen);
        // Area 1 turns the map to 288 degrees about z; rounding removes float noise before the
        // comparison.
        Assert.Equal(288, Mathf.Round(Find("Map").transform.rotation.eulerAngles.z));
        Press("rightArrow"); Wait(0.8f); // Dragon Vale is locked
        Press("leftArrow"); Wait(0.8f);
        Assert.Equal((0, 0), (data.AreaIndex, data.StageIndex));
        Assert.Contains("Iron Coast", Screen);
        Press("leftArrow"); Wait(0.8f); // Steel Canyon (area 4) is locked
        Assert.Equal((0, 0), (data.AreaIndex, data.StageIndex));
        // The modulo accepts a rotation that comes back as 360 rather than 0.
        Assert.Equal(0, Mathf.Round(Find("Map").transform.rotation.eulerAngles.z) % 360);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ConfirmStartsTheSelectedStageWithTheStoredDifficulty()
    {
        // Difficulty 1 is stored in the adventure data; the run picks it up as "hard" with one
        // remaining credit.
        var data = EnterAdventureMap(difficulty: 1);
        Status(data, "adv-military-2").Unlocked = true;
        Press("upArrow"); Wait(0.8f);
        Press("enter"); Wait(1);
        Assert.Equal(GameCore.Scenes.GameLevel, Scene);
        var run = GameCore.CurrentRunData;
        Assert.Equal(("hard", RunData.RunModes.Adventure, "adv-military-2", 1), (run.Difficulty.ID, run.RunMode, run.GetCurrentStage().StageID, run.RemainingCredits));
        // The run flies the build's mil-body-2 and names the adventure map as the scene to return
        // to.
        Assert.Equal(("mil-body-2", GameCore.Scenes.AdventureMap), (run.PlayerAircraft.BodyID, run.ParentScene));
        WaitForControl();

        Press("escape"); Wait(0.3f); // leaving a paused stage: back on the map, no rewards
        // Main menu here leads to the run's parent scene, which is the adventure map rather than
        // the main menu.
        ChooseInMenu("Main menu");
        Wait(0.5f);
        Assert.Equal(GameCore.Scenes.AdventureMap, Scene);
        Assert.DoesNotContain("Stage report", Screen);
        Assert.Contains("Fortress Gate", Screen);
        // A best of 0 shows that nothing from the abandoned run was stored.
        Assert.Equal(0, Status(data, "adv-military-2").MaxScore);
        Assert.Contains(MapPrompt, Screen);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void PauseMenu()
    {
        var data = EnterAdventureMap();
        OpenAdventurePauseMenu();
        // The map's own text, such as "Change area", is still shown once the pause menu is closed.
        Press("escape"); Wait(0.3f); // Cancel resumes
        Assert.DoesNotContain("Resume", Screen);
        Assert.Contains("Change area", Screen);
        Status(data, "adv-military-2").Unlocked = true;
        // Moving up first sets StageIndex to 1, so the saved value proves that the quit path wrote
        // the save.
        Press("upArrow"); Wait(0.8f);

        ChooseInAdventurePauseMenu("Exit game");
        Wait(1);
        Assert.True(EngineHost.QuitRequested);
        Assert.Equal(1, Saved.AdventureData.StageIndex); // saved before quitting
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ContinueAdventureLandsOnThePilotsAreaAndStage()
    {
        var data = EnterAdventureMap(aircraft: 1); // Nova: the Space family starts in area 1
        Assert.Equal(1, data.AreaIndex);
        // Unlocking and moving to stage 1 of area 1 gives the reload a position other than the
        // default to restore.
        Status(data, "adv-space-2").Unlocked = true;
        Press("upArrow"); Wait(0.8f);
        ChooseInAdventurePauseMenu("Main menu");
        Assert.Equal(GameCore.Scenes.MainMenu, Scene);

        // A relaunch drops the live state, so area, stage, map rotation and camera must all come
        // back from the loaded pilot's saved data.
        RelaunchAndLoadPilot();
        ChooseInMenu("Continue Adventure");
        Wait(0.5f);
        Assert.Equal(GameCore.Scenes.AdventureMap, Scene);
        data = GameCore.CurrentPilot.AdventureData;
        Assert.Equal((1, 1), (data.AreaIndex, data.StageIndex));
        Assert.Contains("Star Foundry", Screen);
        Assert.Contains(MapPrompt, Screen);
        Assert.Equal(288, Mathf.Round(Find("Map").transform.rotation.eulerAngles.z));
        var icon = Find("Space2").transform.position;
        // Only x and y are compared: the camera is centred over the Space2 stage icon, and z is
        // not checked.
        Assert.Equal((icon.x, icon.y), (Camera.main.transform.position.x, Camera.main.transform.position.y));
        Assert.Empty(EngineHost.Errors);
    }
}

/*
 * Exercises the aircraft choice scene through key presses. It browses aircraft with the arrows,
 * turns stat pages with q and e, runs the preview flight with i, and confirms a difficulty to
 * start an arcade run or a new adventure. AssertCameraOn is the shared check that the camera sits
 * at a fixed offset from the selected aircraft and faces it, used after each selection change and
 * its 0.6-second wait. The confirm tests read the GameCore databases to derive what the run or the
 * saved adventure must contain, instead of hard-coding part IDs. One test empties an AI pattern's
 * actions before entering, to check that the preview cannot hang.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The aircraft choice (scene 3), reached from the main menu.</summary>
public class ChooseAircraftTests : GameTest
{
    /// <summary>
    /// This is the expected camera position relative to the target, so a change to the layout's
    /// offset must be copied here.
    /// </summary>
    static readonly Vector3 CameraOffset = new Vector3(0, 4, -14); // the layout's cameraPositionOffset

    /// <summary>The camera rests behind the named aircraft (the selected one) and looks at it.</summary>
    static void AssertCameraOn(string aircraft)
    {
        var cam = Camera.main.transform;
        var target = Find(aircraft).transform.position;
        // The camera's position minus the target and the offset must leave less than 0.01 units of
        // error.
        Assert.True((cam.position - target - CameraOffset).magnitude < 0.01f, $"camera at {cam.position}, not on {aircraft}");
        // A dot product above 0.999 between the camera's forward vector and the direction to the
        // target allows only about 2.6 degrees between them.
        Assert.True(Vector3.Dot(cam.forward, (target - cam.position).normalized) > 0.999f);
    }

    [Fact]
    public void BrowseTheAircraftAndTurnTheStatPages()
    {
        EnterChooseAircraft();
        Assert.True(Saved.EventKeys[1]); // the declined help is not offered again
        AssertCameraOn("Hornet");
        string s = Screen;
        // The first page names the build's parts and shows health as 1,200, formatted with a
        // thousands separator.
        foreach (var text in new[] { "Hornet", "Falcon Fuselage", "Machine Gun", "Homing Missiles", "Flak Screen", "Barrage", "Health\n  1,200" })
            Assert.Contains(text, s);
        Assert.DoesNotContain("Secondary Weapons", s);

        // e moves both stat panels to page 2 and q moves them back; "Damage Reduction" appears
        // only on the first page.
        Press("e");
        s = Screen;
        Assert.Contains("Secondary Weapons", s); // body, page 2
        Assert.Contains("Projectile Size", s);   // weapons, page 2
        Assert.DoesNotContain("Damage Reduction", s);
        Press("q");
        Assert.Contains("Damage Reduction", Screen);

        // Each selection change replaces the previous aircraft's body and weapon names with the
        // new one's.
        Press("rightArrow"); Wait(0.6f);
        AssertCameraOn("Nova");
        s = Screen;
        Assert.Contains("Nova Hull", s);
        Assert.Contains("Pulse Laser", s);
        Assert.DoesNotContain("Falcon Fuselage", s);

        // From Nova, the first press lands on Hornet and the second one wraps to Titan.
        Press("leftArrow"); Wait(0.6f);
        Press("leftArrow"); Wait(0.6f); // wraps from the first to the last
        AssertCameraOn("Titan");
        Assert.Contains("Titan Frame", Screen);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void PreviewFlightMovesAndFires()
    {
        EnterChooseAircraft();
        var aircraft = Find("Hornet");
        var body = aircraft.GetComponentInChildren<AircraftBody>().transform;
        // The start positions of the body and camera are captured before the preview so both moves
        // can be measured.
        Vector3 bodyStart = body.position, camStart = Camera.main.transform.position;
        var leftPanel = (RectTransform)Find("LeftPanel").transform;

        // After three seconds of preview the automated input must be enabled, the body must have
        // moved, and at least one projectile must be active.
        Press("i"); Wait(3);
        var ai = aircraft.GetComponent<AutomatedInputHandler>();
        Assert.True(ai != null && ai.enabled);
        Assert.NotEqual(bodyStart, body.position);
        Assert.Contains(Object.FindObjectsOfType<Projectile>(), p => p.gameObject.activeInHierarchy);
        Assert.NotEqual(camStart, Camera.main.transform.position); // the camera circles the aircraft
        // An anchored x equal to minus the panel's width places the panel just past its left edge.
        Assert.Equal(-leftPanel.rect.width, leftPanel.anchoredPosition.x); // the stats panels slid away
        Assert.Contains("Stop preview", Screen);

        // Stopping the preview returns the camera exactly to its start and the panel to x 0; the
        // body's position is not checked.
        Press("i"); Wait(0.5f);
        Assert.False(ai.enabled);
        Assert.Equal(camStart, Camera.main.transform.position);
        Assert.Equal(0, leftPanel.anchoredPosition.x);
        Assert.Contains("Start preview", Screen);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void APreviewShieldPatternWithNoActionsDoesNotFreezeTheScene()
    {
        // The loaded shield pattern asset is emptied before the scene is entered, so the preview's
        // aircraft takes its actions from the empty list.
        Resources.Load<ShieldMode>("AI/ShieldPattern").Actions = new ShieldAction[0];
        EnterChooseAircraft();
        // Running the presses on a worker task with a 60-second limit turns a hang into a failed
        // assertion instead of a stuck test run.
        Assert.True(System.Threading.Tasks.Task.Run(() => { Press("i"); Wait(3); }).Wait(60000), "the preview froze");
        Assert.Contains("Stop preview", Screen);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ConfirmADifficultyAndStartTheRun()
    {
        EnterChooseAircraft();
        PickAircraftAndDifficulty(1, 1); // Nova on Hard
        Wait(1);
        Assert.Equal(GameCore.Scenes.GameLevel, Scene);
        // Index 1 of the difficulty list is the one chosen; the run must hold that same object and
        // its arcade starting credits.
        var hard = GameCore.GameDifficultiesDB.List[1];
        var run = GameCore.CurrentRunData;
        Assert.True(run.IsValid);
        // An arcade run returns to the main menu and starts at stage index 0.
        Assert.Equal((RunData.RunModes.Arcade, GameCore.Scenes.MainMenu, 0), (run.RunMode, run.ParentScene, run.CurrentStageIndex));
        Assert.Same(hard, run.Difficulty);
        Assert.Equal(hard.StartingCreditsArcade, run.RemainingCredits);
        Assert.Same(GameCore.ArcadeStages.List.FirstOrDefault(), run.GetCurrentStage()); // the arcade stages, from the first
        // IsLastStage must be true only when the arcade list holds a single stage.
        Assert.Equal(GameCore.ArcadeStages.List.Count == 1, run.IsLastStage);
        Assert.Equal(GameCore.ArcadeAircraftsDB.Aircrafts[1].Body.ID, run.PlayerAircraft.BodyID);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void CancelClosesTheDifficultyMenuAndANewAdventureIsSavedWithItsBuildPartsAndStartingStage()
    {
        EnterChooseAircraft(adventure: true);
        // Enter opens the difficulty menu with Easy selected, and escape closes it without leaving
        // the scene.
        Press("enter"); Wait(0.3f);
        Assert.Contains("> Easy", Screen);
        Press("escape"); Wait(0.2f);
        Assert.DoesNotContain("Easy", Screen);
        // Aircraft 0 on difficulty 0 in adventure mode leads to the adventure map and writes a new
        // save.
        PickAircraftAndDifficulty(0, 0);
        Wait(1);
        Assert.Equal(GameCore.Scenes.AdventureMap, Scene);
        var a = GameCore.AdventureAircraftsDB.Aircrafts[0];
        var data = Saved.AdventureData;
        var build = data.Aircrafts.Single();
        // The six part IDs of the only build are gathered in a fixed order so they can be compared
        // with the aircraft and then with the inventory.
        var ids = new[] { build.BodyID, build.WingsID, build.PrimWpnID, build.SecWpnID, build.ShieldID, build.SpecialActionID };
        Assert.Equal(new[] { a.Body.ID, a.Wings.ID, a.PrimaryWeapon.ID, a.SecondaryWeapon.ID, a.Shield.ID, a.SpecialAction.ID }, ids);
        // The inventory holds exactly the build's parts, in the same order, each at level 0.
        Assert.Equal(ids, data.InventoryItems.Select(i => i.AircraftPartID));
        Assert.All(data.InventoryItems, i => Assert.Equal(0, i.Level));
        // The start stage is found by the family's area index; if none matches, start is null and
        // every stage must be locked.
        var start = GameCore.AdventureStartStagesDB.List.Find(x => x.Family.AreaIndex == a.Family.AreaIndex);
        // Statuses must follow the stage database's order, with only the start stage unlocked.
        Assert.Equal(GameCore.AdventureStagesDB.List.Select(st => (st.StageID, st.StageID == start?.Stage.StageID)),
            data.StageStatuses.Select(st => (st.StageID, st.Unlocked)));
        Assert.Equal((GameCore.GameDifficultiesDB.List[0].ID, a.Family.ID), (data.Difficulty, data.StartingFamily));
        // The map opens on the family's area at its first stage.
        Assert.Equal((a.Family.AreaIndex, 0), (data.AreaIndex, data.StageIndex));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void HelpTourWalksTheFiveFamilies()
    {
        EnterChooseAircraft(takeTour: true);
        PressEnterUntilShown("Welcome to the hangar! This is where you choose the aircraft you will fly.");
        // Entering with the tour taken shows the welcome line first, and then the tour is
        // accepted.
        TakeHelpTour(GameCore.ChoiceDictionary.ChooseAircraftHelpRequest, GameCore.PilotEventKeyHelpChooseAircraft);

        var tour = new[] {
            ("Hornet", "Military aircraft are sturdy all-rounders: solid armor, reliable guns and a shield to soak up hits."),
            ("Nova", "Space aircraft are fast, and their lasers reach far across the sky."),
            ("Wyvern", "Fantasy aircraft are living creatures that cast fire and call familiars to fight beside them."),
            ("Tinker", "Toy aircraft are small and light, and they puff up to shield themselves."),
            ("Titan", "Mecha aircraft are heavy machines that switch between rifle and saber.") };
        // The camera must be on each family's aircraft by the time that family's message is shown.
        foreach (var (aircraft, message) in tour)
        {
            PressEnterUntilShown(message);
            AssertCameraOn(aircraft);
        }
        // After the closing line the camera is back on Hornet; the help request is then asked
        // again, and declining it ends the tour so the arrows move the selection normally.
        PressEnterUntilShown("and choose a difficulty.");
        AssertCameraOn("Hornet");
        PressEnterUntilShown(GameCore.ChoiceDictionary.ChooseAircraftHelpRequest.GetLocalizedString()); // the tour offers itself again
        AnswerChoice(false);
        Press("rightArrow"); Wait(0.6f);
        AssertCameraOn("Nova");
        Assert.True(Saved.EventKeys[1]);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void CancelReturnsToTheMainMenu()
    {
        EnterChooseAircraft();
        // Escape leaves the scene for the main menu, with Arcade Mode selected.
        Press("escape"); Wait(1);
        Assert.Equal(GameCore.Scenes.MainMenu, Scene);
        Assert.Contains("> Arcade Mode", Screen);
        Assert.Empty(EngineHost.Errors);
    }
}

/*
 * Drives the workshop scene with simulated key presses, then checks the rendered screen text, the
 * in-memory AdventureData returned by GoToWorkshop, and the saved copy in Saved. The helpers build
 * on each other: EnterWorkshopAfterAStage plays a stage, enters the workshop and declines the
 * tour, and BuildInSecondSlot then fills the empty second slot. The hangar positions are read
 * through the camera's x coordinate: 0 is the first slot and 20 the second. Each test ends by
 * requiring EngineHost.Errors to be empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The workshop (scene 6), reached from the adventure map's pause menu as a player does.</summary>
public class WorkshopTests : GameTest
{
    /// <summary>
    /// This hint on screen is the sign, after every dialog or editor exit, that the hangar takes
    /// input again.
    /// </summary>
    const string HangarPrompt = "[escape]: Exit workshop";
    /// <summary>
    /// Joins the six part IDs in a fixed order. A null build gives null, and an unfitted part gives
    /// an empty field, so a build with only body, wings and primary reads "b,w,p,,,".
    /// </summary>
    static string Ids(AircraftBuildData b) => b == null ? null : string.Join(",", b.BodyID, b.WingsID, b.PrimWpnID, b.SecWpnID, b.ShieldID, b.SpecialActionID);
    /// <summary>
    /// The starting build's IDs, in the same order that Ids uses.
    /// </summary>
    const string Bulwark = "mil-body-2,mil-wings-2,mil-prim-2,mil-sec-2,mil-shield-2,mil-special-2";

    /// <summary>Declines the first-visit tour and waits for the hangar to take input.</summary>
    static void DeclineTour()
    {
        // Presses enter through the dialog until the help question appears, then answers it.
        PressEnterUntilShown(GameCore.ChoiceDictionary.WorkshopHelpRequest.GetLocalizedString());
        AnswerChoice(false);
        Assert.True(Saved.CheckKey(GameCore.PilotEventKeyHelpWorkshop)); // No saves the key too
        // Lets the dialog close before the hangar prompt is checked.
        Wait(0.5f);
        Assert.Contains(HangarPrompt, Screen);
    }

    /// <summary>New adventure, stage 1 played (its rewards: a Falcon Fuselage, one more hangar slot, points), then the
    /// workshop: builds [Bulwark, empty slot (null in memory)], Bulwark active, tour declined.</summary>
    static AdventureData EnterWorkshopAfterAStage()
    {
        EnterAdventureMap();
        PlayAdventureStage();
        Press("enter"); Wait(1); // the stage report
        Press("enter"); Wait(1); // the new part
        // Confirms the map is back in control before the pause menu is used to reach the workshop.
        Assert.Contains(MapPrompt, Screen);
        var data = GoToWorkshop();
        DeclineTour();
        // The slot gained from the stage stays null until something is built in it.
        Assert.Null(data.Aircrafts[1]);
        return data;
    }

    /// <summary>From the first build: opens the empty second slot, fits the first owned body, wings and primary weapon
    /// (Falcon Fuselage, Delta Wings, Autocannon) and closes the editor.</summary>
    static void BuildInSecondSlot()
    {
        Press("rightArrow"); Wait(0.6f);
        Assert.Contains("Empty slot", Screen);
        Press("enter"); Wait(0.5f);
        // For each slot, selects the row, steps right to the next owned part, and checks that both
        // the slot and part lines carry the "> " selection mark before confirming with enter.
        foreach (var (slot, part) in new[] { ("Body", "Falcon Fuselage"), ("Wings", "Delta Wings"), ("Primary Weapon", "Autocannon") })
        {
            MoveTo(slot);
            Press("rightArrow");
            Assert.Contains("> " + slot + "\n> " + part + "\n", Screen);
            Press("enter");
        }
        // The build is kept on escape because body, wings and primary weapon are all fitted.
        Press("escape"); Wait(0.6f);
        Assert.Contains(HangarPrompt, Screen);
    }

    [Fact]
    public void FirstVisitOffersTheHelpTourOnce()
    {
        GoToWorkshop();
        // On the first visit the tour is taken, which saves its event key.
        TakeHelpTour(GameCore.ChoiceDictionary.WorkshopHelpRequest, GameCore.PilotEventKeyHelpWorkshop);
        PressEnterUntilShown("to scrap one you no longer need.");
        PressEnterUntilShown("opens the editor.");
        Assert.Contains("Body\n> Bulwark Fuselage\n", Screen); // the editor is shown, not usable
        PressEnterUntilShown("Good luck, pilot!");
        Assert.DoesNotContain("Bulwark Fuselage\n> Level 0\n  Wings\n", Screen); // the editor is gone
        Press("enter");
        Wait(0.5f);
        Assert.Contains(HangarPrompt, Screen);

        // On the second visit the saved key must suppress the tour, so neither its text nor a Yes
        // choice may appear.
        Press("escape"); Wait(1.5f);
        Assert.Equal(GameCore.Scenes.AdventureMap, Scene);
        GoToWorkshop();
        Wait(2);
        Assert.DoesNotContain("Soraku", Screen);
        Assert.DoesNotContain("Yes", Screen);
        Assert.Contains(HangarPrompt, Screen);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void BrowseTheHangarPreviewAndLeave()
    {
        EnterWorkshopAfterAStage();
        // The camera's x coordinate tracks the selected slot.
        var cam = Camera.main.transform;
        Assert.Equal(0, cam.position.x);
        Assert.Contains("Active aircraft", Screen);
        Assert.Contains("Bulwark Fuselage", Screen);
        Assert.DoesNotContain("Empty slot", Screen);

        Press("rightArrow"); Wait(0.6f);
        Assert.Equal(20, cam.position.x);
        Assert.Contains("Empty slot", Screen);
        Assert.DoesNotContain("Active aircraft", Screen);
        // The i key toggles the flight preview, which an empty slot cannot start.
        Press("i"); Wait(0.5f);
        Assert.DoesNotContain("Stop preview", Screen); // nothing to fly

        Press("rightArrow"); Wait(0.6f); // wraps to the first build
        Assert.Equal(0, cam.position.x);
        Assert.DoesNotContain("Empty slot", Screen);
        // Takes the aircraft standing at x = 0 so that its input handler can be watched during the
        // preview.
        var build = Object.FindObjectsOfType<Aircraft>().Single(a => a.transform.position.x == 0);
        Vector3 camStart = cam.position;
        // While the preview runs, automated input flies the build and the camera moves. Pressing i
        // again must disable that input and put the camera back exactly at its start.
        Press("i"); Wait(2);
        Assert.True(build.GetComponent<AutomatedInputHandler>().enabled);
        Assert.NotEqual(camStart, cam.position);
        Assert.Contains("[i]: Stop preview", Screen);
        Press("i"); Wait(0.5f);
        Assert.False(build.GetComponent<AutomatedInputHandler>().enabled);
        Assert.Equal(camStart, cam.position);
        Assert.Contains(HangarPrompt, Screen);

        Press("escape"); Wait(1.5f);
        Assert.Equal(GameCore.Scenes.AdventureMap, Scene);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void SetActiveMakesTheSelectedBuildTheActiveOne()
    {
        var data = EnterWorkshopAfterAStage();
        BuildInSecondSlot();
        // SelectedAircraft is the active build's index, and building slot 1 leaves it at 0 until f
        // is pressed.
        Assert.Equal(0, data.SelectedAircraft);
        Assert.DoesNotContain("Active aircraft", Screen);
        Press("f");
        Assert.Equal(1, data.SelectedAircraft);
        Assert.Contains("Active aircraft", Screen);
        // The label follows whichever slot is being viewed, so slot 0 no longer shows it.
        Press("leftArrow"); Wait(0.6f);
        Assert.DoesNotContain("Active aircraft", Screen);

        Press("escape"); Wait(1.5f);
        ChooseInAdventurePauseMenu("Main menu"); // it saves the adventure
        Assert.Equal(1, Saved.AdventureData.SelectedAircraft);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void EditorBrowsesOwnedPartsComparesAndEquips()
    {
        var data = EnterWorkshopAfterAStage();
        Press("enter"); Wait(0.5f);
        // Opening the editor selects the Body row, showing the fitted part and its level.
        Assert.Contains("> Body\n> Bulwark Fuselage\n> Level 0\n", Screen);
        Press("rightArrow"); // the other owned body, previewed
        Assert.Contains("> Body\n> Falcon Fuselage\n", Screen);
        Assert.Contains("Falcon Fuselage\n  Level 0\n  Health\n  1800 > 1200\n", Screen); // committed > preview
        Press("enter"); // equipped: committed and preview agree
        Assert.Contains("Falcon Fuselage\n  Level 0\n  Health\n  1200\n", Screen);
        MoveTo("Wings");
        Press("rightArrow"); // a single owned wings part: nothing else to show
        Assert.Contains("> Wings\n> Delta Wings\n", Screen);
        MoveTo("Shield");
        Press("rightArrow"); // an optional slot also offers none
        Assert.Contains("> Shield\n> Empty\n", Screen);
        Press("enter");
        MoveTo("Special Action");
        Press("rightArrow"); // previewed only, not equipped
        Assert.Contains("> Special Action\n> Empty\n", Screen);
        // Nothing is written into the build while the editor is open, so it is still the starting
        // one.
        Assert.Equal(Bulwark, Ids(data.Aircrafts[0]));

        Press("escape"); Wait(0.6f);
        Assert.Contains(HangarPrompt, Screen);
        // On escape, the equipped body and the emptied shield are stored, while the special action
        // that was only previewed keeps its part.
        Assert.Equal("mil-body-1,mil-wings-2,mil-prim-2,mil-sec-2,,mil-special-2", Ids(data.Aircrafts[0]));
        Assert.Contains("Falcon Fuselage", Screen);
        Assert.Contains("Iron Will", Screen);
        Assert.DoesNotContain("Armor Plating", Screen);
        // With the shield removed, no shield component is left in the scene.
        Assert.Empty(Object.FindObjectsOfType<AircraftShield>());
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void UpgradeAPartWithTheFusionScore()
    {
        var data = EnterWorkshopAfterAStage();
        int score = data.Score;
        Press("enter"); Wait(0.5f);
        MoveTo("Wings");
        Press("i"); Wait(0.5f);
        // The upgrade question shows the current level and the next one.
        Assert.Contains("Upgrade this part?\n  Delta Wings\n  Level 0 > 1\n", Screen);
        AnswerChoice(false);
        Assert.Equal(score, data.Score);
        Assert.Contains("> Wings\n> Delta Wings\n> Level 0\n", Screen);

        Press("i"); Wait(0.5f);
        AnswerChoice(true);
        var military = GameCore.AircraftFamilyDB.List.Single(f => f.ID == "military");
        // The price is the military family's level-up cost at the part's current level, which is 0
        // here.
        int cost = military.GetLevelUpCostAtLevel(0);
        Assert.Equal(score - cost, data.Score);
        Assert.Equal(1, data.InventoryItems.Single(i => i.AircraftPartID == "mil-wings-2").Level);
        Assert.Contains("> Wings\n> Delta Wings\n> Level 1\n", Screen);
        // The N0 format includes group separators, so the test must format the score the same way
        // to match the screen.
        Assert.Contains($"Fusion score\n  {score - cost:N0}\n", Screen);
        // The upgrade is saved at once, before the workshop is left.
        var saved = Saved.AdventureData;
        Assert.Equal(score - cost, saved.Score);
        Assert.Equal(1, saved.InventoryItems.Single(i => i.AircraftPartID == "mil-wings-2").Level);

        int level = 1;
        // Upgrades while the score covers the cost at the current level, so the loop ends with
        // level being the first one that is unaffordable.
        for (; data.Score >= military.GetLevelUpCostAtLevel(level); level++) { Press("i"); Wait(0.5f); AnswerChoice(true); }
        score = data.Score;
        Press("i"); Wait(0.5f); // refused: no dialog, nothing paid
        // The editor must still show that last reached level.
        Assert.Contains($"> Wings\n> Delta Wings\n> Level {level}\n", Screen);
        Assert.Equal(score, data.Score);
        Assert.Equal(level, data.InventoryItems.Single(i => i.AircraftPartID == "mil-wings-2").Level);
        Press("escape"); Wait(0.6f);
        // The raised level must also reach the hangar's part list.
        Assert.Contains($"Delta Wings\n  Level {level}\n", Screen); // the hangar shows the raised level
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void AfterAnUpgradeTheEditorRelaysEachSlotEventOnce()
    {
        EnterWorkshopAfterAStage();
        Press("enter"); Wait(0.5f);
        MoveTo("Wings");
        Press("i"); Wait(0.5f);
        AnswerChoice(true);
        // Subscribes only after the upgrade, so any events raised by the upgrade itself are not
        // counted.
        int relayed = 0;
        Object.FindObjectOfType<UIAircraftEquipNavigator>().EquipmentChanged += (slot, part) => relayed++;
        // One body change after the upgrade must raise EquipmentChanged exactly once. A handler
        // firing twice would make the count 2.
        Press("upArrow");
        Press("rightArrow");
        Assert.Contains("> Body\n> Falcon Fuselage\n", Screen);
        Assert.Equal(1, relayed);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void BuildANewAircraftInASlotGainedThisRun()
    {
        var data = EnterWorkshopAfterAStage();
        Press("rightArrow"); Wait(0.6f);
        Press("enter"); Wait(0.5f);
        Press("rightArrow"); // a body previewed, not fitted
        Assert.Contains("> Body\n> Falcon Fuselage\n", Screen);
        Press("escape"); Wait(0.6f); // a build without its parts is not kept
        Assert.Contains(HangarPrompt, Screen);
        Assert.Contains("Empty slot", Screen);
        Assert.Null(data.Aircrafts[1]);
        // The discarded attempt must leave no body object in the second slot's position.
        Assert.Null(Object.FindObjectsOfType<AircraftBody>().SingleOrDefault(b => b.transform.position.x == 20));
        // Returns to the first slot, because BuildInSecondSlot starts from there.
        Press("leftArrow"); Wait(0.6f);

        BuildInSecondSlot();
        // Only the three required parts are fitted, so the three optional fields are empty.
        Assert.Equal("mil-body-1,mil-wings-2,mil-prim-2,,,", Ids(data.Aircrafts[1]));
        Assert.Equal(Bulwark, Ids(data.Aircrafts[0]));
        // The camera stays on the slot that was just built.
        Assert.Equal(20, Camera.main.transform.position.x);
        Assert.Contains("Falcon Fuselage", Screen);
        Assert.DoesNotContain("Empty slot", Screen);
        // The new build now has a body object at x = 20.
        Assert.NotNull(Object.FindObjectsOfType<AircraftBody>().SingleOrDefault(b => b.transform.position.x == 20));

        Press("escape"); Wait(1.5f);
        ChooseInAdventurePauseMenu("Main menu"); // it saves the adventure
        Assert.Equal("mil-body-1,mil-wings-2,mil-prim-2,,,", Ids(Saved.AdventureData.Aircrafts[1]));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void DeleteABuildButNotTheActiveOne()
    {
        var data = EnterWorkshopAfterAStage();
        BuildInSecondSlot();
        // Deleting asks for confirmation, and declining keeps the build.
        Press("delete"); Wait(0.5f);
        Assert.Contains("Delete this aircraft?", Screen);
        AnswerChoice(false);
        Assert.NotNull(data.Aircrafts[1]);

        Press("delete"); Wait(0.5f);
        AnswerChoice(true);
        Wait(0.5f);
        Assert.Null(data.Aircrafts[1]);
        // The deletion is saved at once. The saved second slot either has no build body or none at
        // all, and the check treats a null ID and an empty one alike.
        Assert.Equal(Bulwark, Ids(Saved.AdventureData.Aircrafts[0]));
        Assert.Equal("", Saved.AdventureData.Aircrafts[1].BodyID ?? "");
        Assert.Contains("Empty slot", Screen);

        Press("leftArrow"); Wait(0.6f);
        // On the active build, delete only shows a notice that is dismissed with enter, and the
        // build is left untouched.
        Press("delete"); Wait(0.5f);
        Assert.Contains("The active aircraft cannot be deleted.\n> OK\n", Screen);
        Press("enter"); Wait(0.5f);
        Assert.Equal(Bulwark, Ids(data.Aircrafts[0]));
        Assert.Contains(HangarPrompt, Screen);

        BuildInSecondSlot(); // the freed slot, built again in the same run
        Assert.Equal("mil-body-1,mil-wings-2,mil-prim-2,,,", Ids(data.Aircrafts[1]));
        Assert.Empty(EngineHost.Errors);
    }

}

using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The inventory (scene 7), reached from the adventure map's pause menu.</summary>
public class InventoryTests : GameTest
{
    static string UpgradeRequest => GameCore.ChoiceDictionary.UpgradePartRequest.GetLocalizedString();

    /// <summary>The camera rests on the owned part at that index (itemDistance 8 apart, cameraPositionOffset [0,2,-7]).</summary>
    static void AssertCameraOnItem(int index) =>
        Assert.True((Camera.main.transform.position - new Vector3(8 * index, 2, -7)).magnitude < 0.01f, $"camera at {Camera.main.transform.position}");

    static void AssertPanel(string part, int level, int score, int cost)
    {
        string s = Screen;
        Assert.StartsWith($"== Inventory ==\n  {score:N0}\n", s);
        Assert.Contains($"{part}\n  Level {level} > {level + 1}\n", s);
        Assert.Contains($"Upgrade Cost: {cost:N0}\n", s);
    }

    [Fact]
    public void BrowseOwnedPartsAndUpgradeOne()
    {
        var data = GoToInventory(); // a new adventure: the Bulwark's six parts at level 0, no score yet
        AssertCameraOnItem(0);
        AssertPanel("Bulwark Fuselage", 0, 0, 100);
        Press("enter"); Wait(0.5f);
        Assert.DoesNotContain(UpgradeRequest, Screen); // the cost is above the score
        Press("escape"); Wait(1);
        Assert.Equal(GameCore.Scenes.AdventureMap, Scene);

        PlayAdventureStage(); // its rewards: score and a new body, Falcon Fuselage (first in the part list)
        PressEnterUntilShown(MapPrompt);
        int score = data.Score;
        Assert.True(score >= 100, $"score {score}");
        GoToInventory();
        Assert.Equal(7, data.InventoryItems.Count);
        var falcon = data.InventoryItems.Single(i => i.AircraftPartID == "mil-body-1");
        var family = GameCore.AircraftPartsDB.PartList.Find(p => p.ID == "mil-body-1").Family;
        AssertPanel("Falcon Fuselage", 0, score, 100);
        Assert.Equal("Logo_Military", Find("FamilyLogo").GetComponent<UnityEngine.UI.Image>().sprite.name);

        Press("rightArrow"); Wait(0.6f);
        AssertCameraOnItem(1);
        AssertPanel("Bulwark Fuselage", 0, score, 100);
        Press("leftArrow"); Wait(0.6f);
        Press("leftArrow"); Wait(0.6f); // wraps to the last owned part
        AssertCameraOnItem(6);
        Assert.Contains("Delta Wings", Screen);
        Press("rightArrow"); Wait(0.6f);
        AssertCameraOnItem(0);

        // Yes spends the cost and raises the level, while the score covers it; then the next cost is refused.
        int level = 0;
        while (score >= family.GetLevelUpCostAtLevel(level))
        {
            Press("enter"); Wait(0.5f);
            Assert.Contains(UpgradeRequest, Screen);
            AnswerChoice(true);
            Wait(0.5f); // the camera glides to the same part again before input is taken
            score -= family.GetLevelUpCostAtLevel(level++);
            Assert.Equal((score, level), (data.Score, falcon.Level));
            AssertPanel("Falcon Fuselage", level, score, family.GetLevelUpCostAtLevel(level));
        }
        Assert.True(level >= 1);
        Press("enter"); Wait(0.5f);
        Assert.DoesNotContain(UpgradeRequest, Screen);
        Assert.Equal((score, level), (data.Score, falcon.Level));

        Press("escape"); Wait(1);
        Assert.Equal(GameCore.Scenes.AdventureMap, Scene);
        ChooseInAdventurePauseMenu("Main menu"); // GoToMain saves the pilot
        Assert.Equal(GameCore.Scenes.MainMenu, Scene);
        var saved = Saved.AdventureData;
        Assert.Equal(score, saved.Score);
        Assert.Equal(level, saved.InventoryItems.Single(i => i.AircraftPartID == "mil-body-1").Level);
        Assert.Empty(EngineHost.Errors);
    }
}

/*
 * Checks game rules directly on objects built in code, with no scene loaded. It covers run scoring
 * and credits on RunData, the pilot list file, the level-up cost curve, input prompt sprites and
 * the clamps on aircraft part stats. Asset builds each ScriptableObject from a JSON fragment, so a
 * test sets only the fields it needs, and NewRun wraps a two-stage run around one fixed
 * difficulty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Cause = RunData.AlterationCause;

/// <summary>Rules that need no scene: score and multiplier, pilot saves, costs, prompt glyphs, part clamps.</summary>
public class RulesTests : GameTest
{
    /// <summary>
    /// FromJsonOverwrite fills only the fields named in the JSON; every other field keeps the value
    /// the fresh instance starts with.
    /// </summary>
    static T Asset<T>(string json) where T : ScriptableObject
    {
        var asset = ScriptableObject.CreateInstance<T>();
        JsonUtility.FromJsonOverwrite(json, asset);
        return asset;
    }

    static RunData NewRun(RunData.RunModes mode = RunData.RunModes.Arcade)
    {
        // Five arcade credits, four adventure credits, enemy health times 2 and score loss times
        // 3; the numbers in the tests below depend on these.
        var difficulty = Asset<GameDifficulty>("{\"StartingCreditsArcade\":5,\"StartingCreditsAdventure\":4,\"EnemyHealthMultiplier\":2,\"ScoreMalusMultiplier\":3}");
        var run = ScriptableObject.CreateInstance<RunData>();
        var stages = new List<LevelStats> { ScriptableObject.CreateInstance<LevelStats>(), ScriptableObject.CreateInstance<LevelStats>() };
        run.InitializeRun(stages, difficulty, null, mode, GameCore.Scenes.MainMenu);
        return run;
    }

    [Fact]
    public void RunData_ScoreFollowsEachCauseAndTheGauge()
    {
        var run = NewRun();
        // With this difficulty a 100-point hit on another body gives 50 points and 5 gauge. A
        // 10-point loss from player damage then takes 30, leaving 20, and empties the gauge.
        run.AlterScore(100, Cause.OtherDamaged);
        Assert.Equal(50, run.StageScore);
        Assert.Equal(5, run.MultiplierGauge);
        run.AlterScore(-10, Cause.PlayerDamaged);
        Assert.Equal(20, run.StageScore);
        Assert.Equal(0, run.MultiplierGauge);
        // A loss larger than the score stops the stage score at 0 instead of going negative.
        run.AlterScore(-100, Cause.PlayerDamaged);
        Assert.Equal(0, run.StageScore);
        // The gauge tops out at 1099, where the multiplier value is 2, and a death leaves it
        // there.
        run.AlterMultiplier(50000);
        Assert.Equal(1099, run.MultiplierGauge);
        Assert.Equal(2f, run.MultiplierValue, 3);
        run.AlterScore(10, Cause.Death);
        run.AlterScore(40, Cause.OtherDamaged);
        Assert.Equal(60, run.StageScore, 3);
        Assert.Equal(1099, run.MultiplierGauge);
        run.AlterMultiplier(100);
        Assert.Equal(1099, run.MultiplierGauge);
        // Removing 1000 from the full gauge leaves 399, not 99.
        run.AlterMultiplier(-1000);
        Assert.Equal(399, run.MultiplierGauge, 3);
    }

    [Fact]
    public void RunData_SetNextStageBanksTheScoreAndPaysTheCredits()
    {
        // A tutorial run starts with 3 credits whatever the difficulty; the other modes take the
        // difficulty's own counts.
        Assert.Equal(3, NewRun(RunData.RunModes.Tutorial).RemainingCredits);
        Assert.Equal(4, NewRun(RunData.RunModes.Adventure).RemainingCredits);
        var run = NewRun();
        Assert.Equal(5, run.RemainingCredits);
        run.StageScore = 120;
        run.UsedCredits = 2;
        // Moving on banks the stage score into both available and cumulative score and takes the
        // used credits off: 5 - 2 = 3.
        run.SetNextStage();
        Assert.Equal(1, run.CurrentStageIndex);
        Assert.Equal(120, run.AvailableScore);
        Assert.Equal(120, run.CumulativeScore);
        Assert.Equal(3, run.RemainingCredits);
        // After the reset, the second stage adds only its own 30, giving 150, and costs no further
        // credits.
        run.ResetStageValues();
        run.StageScore = 30;
        run.SetNextStage();
        Assert.True(run.IsLastStage);
        Assert.Equal(150, run.CumulativeScore);
        Assert.Equal(3, run.RemainingCredits);
    }

    [Fact]
    public void PilotDataList_SavesLoadsSortedAndUpdates()
    {
        var list = PilotDataList.Load();
        list.AddPilot(new PilotData { Name = "Ada", LastTimeLoaded = new DateAndTime(new DateTime(2020, 1, 1)) });
        list.AddPilot(new PilotData { Name = "Bob", LastTimeLoaded = new DateAndTime(new DateTime(2021, 1, 1)) });
        PilotDataList.Save(list);
        // The list loads most recently loaded first: Bob (2021) at index 0, Ada (2020) at index 1.
        var ada = PilotDataList.Load().List[1]; // the last loaded first
        Assert.Equal("Ada", ada.Name);
        ada.LastTimeLoaded = new DateAndTime(DateTime.UtcNow.AddSeconds(-60));
        // The update adds about the 60 seconds since Ada's LastTimeLoaded to her play time, and
        // she comes first afterwards.
        PilotDataList.Update(ada);
        PilotDataList.Update(new PilotData { Name = "Nobody" }); // an unknown ID: nothing added
        var saved = PilotDataList.Load().List;
        Assert.Equal(new[] { "Ada", "Bob" }, saved.Select(p => p.Name));
        Assert.InRange(saved[0].PlayTime, 58, 62); // the seconds since the last load
    }

    [Fact]
    public void ShipFamily_LevelUpCostIsQuadratic()
    {
        var family = Asset<ShipFamily>("{\"BaseLevelUpCost\":100,\"GrowthLevelUpCost\":50,\"GrowthQuadLevelUpCost\":10}");
        Assert.Equal(100, family.GetLevelUpCostAtLevel(0));
        // The cost is a base plus a linear and a quadratic term: 100 + 50 x 3 + 10 x 3 x 3 = 340
        // at level 3.
        Assert.Equal(340, family.GetLevelUpCostAtLevel(3));
    }

    /// <summary>
    /// Builds the TextMesh Pro sprite tag that prompts use for one control of one device.
    /// </summary>
    static string Key(string device, string control) => $"<sprite=\"UI{device}\" name=\"{device}_{control}\">";

    [Fact]
    public void Prompts_FollowTheSchemeAndTheRestriction()
    {
        var input = GameCore.PlayerInput;
        GameCore.ActiveControlScheme = "KeyboardMouse";
        Assert.Equal(Key("Keyboard", "space") + " / " + Key("Mouse", "leftButton"), GameCore.SetSprites(input.Level.PrimaryFire, " / "));
        // Restrictions.Up keeps only the upward bindings of Move, here the up arrow and W.
        Assert.Equal(Key("Keyboard", "upArrow") + "," + Key("Keyboard", "w"), GameCore.SetSprites(input.Menu.Move, ",", GameCore.Restrictions.Up));
        Assert.Equal("Press " + Key("Keyboard", "enter") + " to go", GameCore.ReplaceWildcards("Press [ActMenuConfirm] to go"));
        // The plain keyboard scheme drops the mouse binding, and with Vertical, Move gives four
        // sprites.
        GameCore.ActiveControlScheme = "Keyboard";
        Assert.Equal(Key("Keyboard", "space"), GameCore.SetSprites(input.Level.PrimaryFire, " / "));
        Assert.Equal(4, GameCore.SetSprites(input.Menu.Move, ",", GameCore.Restrictions.Vertical).Split(',').Length);
        GameCore.ActiveControlScheme = "Gamepad";
        Assert.Equal(Key("Gamepad", "buttonSouth"), GameCore.SetSprites(input.Level.PrimaryFire, " / "));
        Assert.Equal(Key("Gamepad", "leftStick") + "," + Key("Gamepad", "dpad"), GameCore.SetSprites(input.Menu.Move, ",", GameCore.Restrictions.Up));
        // A wildcard with no known action stays as written, while the known one beside it is
        // replaced.
        Assert.Equal("[ActUnknown] " + Key("Gamepad", "buttonEast"), GameCore.ReplaceWildcards("[ActUnknown] [ActMenuCancel]"));
    }

    [Fact]
    public void PartData_ClampsItsStats()
    {
        var body = Asset<AircraftBodyData>("{\"totalHealth\":{\"baseValue\":9000},\"damageReduction\":{\"baseValue\":0.9},\"primWpnAmount\":{\"baseValue\":0},\"secWpnAmount\":{\"baseValue\":2,\"growthFactor\":1}}");
        // Health is held between 1 and 5000, damage reduction at most 0.5, and the primary weapon
        // count at least 1.
        Assert.Equal(5000, body.TotalHealth(0));
        Assert.Equal(0.5f, body.DamageReduction(0));
        Assert.Equal(1, body.PrimWpnAmount(0));
        // The secondary count grows by 1 per level from 2 but stops at 4, so level 5 gives 4
        // instead of 7.
        Assert.Equal(3, body.SecWpnAmount(1));
        Assert.Equal(4, body.SecWpnAmount(5));
        Assert.Equal(1, Asset<AircraftBodyData>("{\"totalHealth\":{\"baseValue\":-50}}").TotalHealth(0));
        var wings = Asset<AircraftWingsData>("{\"movementSpeed\":{\"baseValue\":10,\"growthFactor\":10}}");
        // Speed grows 10 per level from 10, within a floor of 20 and a ceiling of 65: level 0
        // gives 20, level 3 gives 40, and level 10 gives 65 instead of 110.
        Assert.Equal(20, wings.MovementSpeed(0));
        Assert.Equal(40, wings.MovementSpeed(3));
        Assert.Equal(65, wings.MovementSpeed(10));
        Assert.Equal(1000, Asset<ProjectileData>("{\"damage\":{\"baseValue\":5000}}").Damage(0));
    }
}

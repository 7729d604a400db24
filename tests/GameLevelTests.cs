/*
 * Plays the arcade stages in GameLevel by pressing keys and stepping frames, then checks stage
 * state, HUD text, scores, music and saved records. Most tests enter through StartStage or
 * StartArcadeRun and read the run, the player aircraft and its health from base-class properties.
 * Some tests first edit a loaded asset (an event, an AI pattern, a prefab) so the scene built from
 * it takes an edge case. Loops that step EngineHost.Frame stop on a state change or once game time
 * reaches 200 seconds, so a stage that never ends fails rather than hangs. The later tests follow
 * a run from one stage's tally through the power-up cards to the next stage and the written
 * record.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Playing the arcade stages in GameLevel, from a run picked in ChooseAircraft.</summary>
public class GameLevelTests : GameTest
{
    /// <summary>
    /// This is the input system's current keyboard, used where a key must stay held down across a
    /// wait.
    /// </summary>
    static UnityEngine.InputSystem.Keyboard Keyboard => UnityEngine.InputSystem.Keyboard.current;
    static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();
    /// <summary>
    /// Counts only active projectiles under the named container; a container that is not found
    /// counts as 0 instead of throwing.
    /// </summary>
    static int ActiveShots(string container) =>
        Find(container)?.GetComponentsInChildren<Projectile>().Count(p => p.gameObject.activeInHierarchy) ?? 0;

    [Fact]
    public void TheStageLoadsThePlayerFliesInAndTheWavesRunToTheEnd()
    {
        StartArcadeRun();
        // The first arcade stage is Desert Run, playing the desert music on the first audio
        // source.
        Assert.Equal("Desert Run", Run.GetCurrentStage().StageName);
        Assert.NotNull(Object.FindObjectOfType<StageEnvironment>());
        Assert.Equal("bgm_desert", AudioManager.Instance.GetComponentsInChildren<AudioSource>()[0].clip.name);
        Assert.True(WaitUntil(() => PlayerAircraft != null, 5));
        // The player begins behind the origin in z and sits exactly at the origin once the stage
        // is running.
        Assert.True(PlayerBody.transform.position.z < 0); // flying in from the start position
        Assert.True(WaitUntil(() => StageState == GameCore.StageStates.GameRunning, 5));
        Assert.Equal(Vector3.zero, PlayerBody.transform.position);
        Assert.Equal(GameCore.View.TopView, GameCore.CurrentFlightMode);
        // The HUD shows the five starting credits.
        Assert.Contains("Credits\n  5\n", Screen);

        // Each frame records the names of enemies and trigger objects, every flight view met and
        // the highest base speed reached.
        var seen = new HashSet<string>();
        var views = new HashSet<GameCore.View>();
        float topSpeed = 0;
        while (StageState == GameCore.StageStates.GameRunning && Time.time < 200)
        {
            EngineHost.Frame();
            foreach (var a in GameCore.InstancedEnemies) seen.Add(a.name);
            foreach (var t in All<TriggerableObject>()) seen.Add(t.name);
            views.Add(GameCore.CurrentFlightMode);
            topSpeed = Mathf.Max(topSpeed, GameCore.LevelBaseSpeed);
        }
        Assert.Equal(GameCore.StageStates.LevelCompleted, StageState);
        // Subset requires every name seen to be one of these five; "(Clone)" marks objects
        // instantiated from prefabs, while enemies keep their plain names.
        Assert.Subset(seen, new HashSet<string> { "Drone", "Gunship", "Rock(Clone)", "RepairPickUp(Clone)", "EnergyPickUp(Clone)" });
        Assert.Contains(GameCore.View.SideView, views); // the ChangeView event
        Assert.Equal(45, topSpeed); // the ChangeSpeed event: 30 + 15
        // No enemies may remain when the level completes, and the clear message follows within six
        // seconds.
        Assert.Empty(GameCore.InstancedEnemies);
        Wait(6);
        Assert.Contains("Stage clear!", Screen);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void EnemiesWhosePatternsHaveNoActionsDoNotFreezeTheStage()
    {
        // Every action list of the wave's fire, evasion and movement patterns is emptied on the
        // loaded assets, and every spawn is given the emptied movement.
        var wave = Resources.Load<StageEvent>("Stages/Events/S1_Wave1"); // its drones get every pattern emptied
        Resources.Load<PrimaryFireMode>("AI/PrimaryFirePattern").Actions = new ShootAction[0];
        (wave.SecondaryFire = Resources.Load<SecondaryFireMode>("AI/SecondaryFirePattern")).Actions = new ShootAction[0];
        (wave.EvasionMode = Resources.Load<EvasionMode>("AI/EvasionPattern")).Actions = new EvadeAction[0];
        var move = Resources.Load<MoveMode>("AI/MoveSway"); // repeated forever
        move.Actions = new MoveAction[0];
        foreach (var s in wave.SpawnList) s.EntityMovement = move;
        // The stage runs on a task with a 60-second limit so an endless search for an action fails
        // the test instead of hanging it; enemies must still exist after eight seconds.
        Assert.True(System.Threading.Tasks.Task.Run(() => { StartStage(); Wait(8); }).Wait(60000), "the stage froze");
        Assert.NotEmpty(GameCore.InstancedEnemies);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ARandomMoverWithNoChangeTimeTurnsEveryFrame()
    {
        var move = Resources.Load<MoveMode>("AI/MoveSway");
        // Random mode with zero change times makes the mover pick a new direction each frame.
        move.Mode = MoveMode.Modes.Random; // MovementChangeTime and MoveTime 0
        foreach (var s in Resources.Load<StageEvent>("Stages/Events/S1_Wave1").SpawnList) s.EntityMovement = move;
        StartStage();
        var drone = GameCore.InstancedEnemies[0];
        var seen = new HashSet<Vector3>();
        // Three hundred frames of the first drone's InputMovement are gathered as a set of
        // distinct vectors.
        for (int i = 0; i < 300; i++) { EngineHost.Frame(); seen.Add(drone.InputMovement); }
        Assert.True(seen.Count > 2); // no input on the way in, then more than one direction
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ASpeedChangeWithNoChangeTimeIsInstant()
    {
        // With a zero change time, the speed-up event must still bring the base speed to exactly
        // 45, the 30 + 15 from the first test.
        Resources.Load<StageEvent>("Stages/Events/S1_SpeedUp").ChangeSpeedTime = 0;
        StartStage();
        Assert.True(WaitUntil(() => GameCore.LevelBaseSpeed == 45, 40));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void TheEnemyAreaAndACentredSpawnSitOnThePlayAreasCentre()
    {
        StartStage();
        var area = Object.FindObjectOfType<EnemyAreaController>();
        // Only boxes deeper than one unit in z are checked; each centre must be the mean of the z
        // bounds, e.g. (-20 + 40) / 2 = 10.
        foreach (var c in area.GetComponentsInChildren<BoxCollider>().Where(c => c.size.z > 1))
            Assert.Equal((GameCore.PlayAreaZMin + GameCore.PlayAreaZMax) / 2, c.center.z); // -20..40 in top view
        // The last wave's gunship spawns at the centre of the side view's -20..25 height.
        Assert.True(WaitUntil(() => GameCore.CurrentFlightMode == GameCore.View.SideView && GameCore.InstancedEnemies.Any(e => e.name == "Gunship"), 60));
        // Trace: (-20 + 25) / 2 = 2.5.
        Assert.Equal(2.5f, GameCore.InstancedEnemies.First(e => e.name == "Gunship").transform.position.y);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ThePlayerMovesFiresTogglesAutoFireShieldsAndUsesTheSpecial()
    {
        StartStage();
        var body = PlayerBody;
        // Space is held for 0.4 seconds so that primary shots are active while it is released.
        Keyboard.Hold("space"); Wait(0.4f); Keyboard.Release("space");
        Assert.True(ActiveShots("Hornet's Primary Projectiles") > 0);
        Keyboard.Hold("x"); Wait(1); Keyboard.Release("x"); // the missiles are cooling down at first
        Assert.True(Find("Hornet's Secondary Projectiles").transform.childCount > 0);
        // t switches auto fire on, and holding c raises the shield.
        Press("t");
        Assert.True(Object.FindObjectOfType<PlayerInputHandler>().IsAutoFireOn);
        Keyboard.Hold("c"); Wait(0.3f);
        Assert.True(PlayerAircraft.IsShielding);
        Keyboard.Release("c");

        // The energy pickup flies straight at the player (spawned in front of it): the special charges faster.
        Assert.True(WaitUntil(() => body.GetComponentInChildren<ModifierEffect>() != null, 5), "no energy pickup");
        // A 0.3-second right press must carry the body past x 3.
        Keyboard.Hold("rightArrow"); Wait(0.3f); Keyboard.Release("rightArrow"); Wait(0.1f);
        Assert.True(body.transform.position.x > 3);
        var special = body.GetComponentInChildren<SpecialAction>();
        // The special does not fire while the view changes.
        Assert.True(WaitUntil(() => special.SpecialCharge >= 1 && GameCore.CurrentFlightMode != GameCore.View.Transitioning, 20), "not charged");
        // v spends the charge, dropping it below 0.1, and spawns special projectiles.
        Press("v"); Wait(0.3f);
        Assert.True(special.SpecialCharge < 0.1f);
        Assert.True(ActiveShots("Hornet's Special Projectiles") > 0);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void AutoFireShootsWithNoKeyDownTheShieldDropsOnReleaseAndTheSpecialWaitsForItsCharge()
    {
        StartStage();
        var primary = PlayerBody.PrimaryWeaponsContainer.GetComponent<AircraftWeaponsController>();
        Press("t");
        Wait(1.5f);
        // With auto fire on and no key held, the primary magazine falls below full within 1.5
        // seconds.
        Assert.True(primary.BulletsPercentage < 1);
        Press("t");
        Assert.False(Object.FindObjectOfType<PlayerInputHandler>().IsAutoFireOn);
        Keyboard.Hold("c"); Wait(0.3f);
        Assert.True(PlayerBody.GetComponentInChildren<AircraftShield>().transform.localScale.x > 1); // grown from 0.1
        // The shield drops as soon as c is released.
        Keyboard.Release("c"); Wait(0.3f);
        Assert.False(PlayerAircraft.IsShielding);
        // The special has no charge this early in the stage, so v fires nothing.
        Press("v");
        Assert.Equal(0, ActiveShots("Hornet's Special Projectiles"));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void AHomingMuzzleTurnedAtRestSwingsAtMost60DegreesFromThatRest()
    {
        // The missile muzzle rests turned 90 degrees to the left (yaw 270).
        Resources.Load<GameObject>("Prefabs/Aircraft/Parts/MilitarySecondary1").transform.GetChild(0).localRotation = Quaternion.Euler(0, -90, 0);
        StartStage();
        Keyboard.Hold("leftArrow"); Wait(0.5f); Keyboard.Release("leftArrow"); // the nearest enemy is now ahead on the right
        Keyboard.Hold("x"); Wait(1.5f); Keyboard.Release("x");
        var muzzle = PlayerBody.SecondaryWeaponsContainer.GetComponentInChildren<WeaponMuzzle>().transform;
        // Trace: a rest yaw of 270 turned by the full 60-degree limit toward the right gives 330,
        // compared to one decimal place.
        Assert.Equal(330, muzzle.localRotation.eulerAngles.y, 1); // turned toward it by the whole 60-degree swing
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void AModifierEffectAppliedAgainAtAnotherLevelTakesBackWhatItAdded()
    {
        StartStage();
        var overdrive = Resources.Load<ModifierEffectData>("Effects/Overdrive"); // +2 primary levels at level 0, +3 at level 5
        // Trace: at level 0 the effect adds 2 primary levels; applied again at level 5 it must
        // take those 2 back before adding 3. After five seconds the modifier must read 0, with
        // nothing left over from either application.
        overdrive.Instantiate(PlayerBody.gameObject, 0, GameCore.Faction.Player);
        overdrive.Instantiate(PlayerBody.gameObject, 5, GameCore.Faction.Player);
        Wait(5);
        Assert.Equal(0, PlayerAircraft.PrimaryWeaponLevelModifier);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void AnEvasionCutShortByDeathLeavesTheAircraftHittableOnceContinued()
    {
        StartStage();
        // With the shield removed, c starts an evasion, and the lethal hit lands while that
        // evasion is running.
        PlayerAircraft.Data.Shield = null; // no shield: c evades
        Wait(2); // past the evasion cooldown
        Press("c");
        Assert.True(PlayerAircraft.IsEvading);
        PlayerHealth.AlterHealth(-5000, true, GameCore.Faction.Enemy);
        Wait(2);
        // Enter spends a credit to continue, and the body's collider must then be enabled again.
        Press("enter");
        Wait(1);
        Assert.True(PlayerBody.GetComponent<Collider>().enabled);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ShotsRammingAndObstaclesHurtEnemiesDieAndScoreAndAPickupHeals()
    {
        StartStage();
        var playerHits = new List<int>();
        // Every non-zero health change is recorded as a rounded integer: negative values are hits,
        // positive ones are heals.
        PlayerHealth.HealthAltered += v => { if (v != 0) playerHits.Add(Mathf.RoundToInt(v)); };
        // Hands off through the first waves (top view): what flies at the player hits it.
        Assert.True(WaitUntil(() => GameCore.CurrentFlightMode == GameCore.View.SideView, 40));
        Assert.Contains(-18, playerHits); // an enemy bullet: 20 damage less the body's 10 %
        Assert.Contains(-96, playerHits); // a drone ramming: its whole health (1200 x 0.1, x 0.8 on Easy)
        Assert.Contains(-108, playerHits); // the rock: its health (150 x 0.8) less 10 %
        Assert.Contains(playerHits, v => v > 0); // a repair pickup
        Assert.True(Run.StageScore > 0); // the rammed enemies died and scored

        var enemyHits = new List<int>();
        var watched = new HashSet<EnemyInputHandler>();
        float score = Run.StageScore;
        int kills = 0, drops = 0;
        // t turns auto fire on so the player's bullets start hitting enemies.
        Press("t");
        while (StageState == GameCore.StageStates.GameRunning && Time.time < 200)
        {
            // HashSet.Add returns false for an enemy already watched, so Where keeps only new
            // ones; ToList copies them before handlers are attached, so each enemy is hooked once.
            foreach (var e in GameCore.InstancedEnemies.Where(watched.Add).ToList())
            {
                var health = e.GetComponent<Health>();
                health.HealthAltered += v => { if (v < 0) enemyHits.Add(Mathf.RoundToInt(v)); };
                health.Dead += () => kills++;
            }
            drops = Mathf.Max(drops, All<PickUp>().Length); // this wave brings no pickups: these are drops
            EngineHost.Frame();
            // The loop ends once a kill, a drop and a non-zero multiplier gauge have all been
            // seen, the gauge both in the run and on the HUD.
            if (kills > 0 && drops > 0 && Run.MultiplierGauge > 0 && !Screen.Contains("Multiplier gauge: 0.00")) break; // the HUD's gauge
        }
        Assert.Contains(enemyHits, v => v == -18 || v == -16); // bullets on a drone (10 %) or a gunship (20 %)
        Assert.True(kills > 0 && drops > 0);
        Assert.True(Run.StageScore > score);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void AtZeroHealthConfirmSpendsACreditToContinueOtherwiseTheGameIsOver()
    {
        StartStage();
        // A 5000-point hit kills at once and moves the stage to PlayerDead.
        PlayerHealth.AlterHealth(-5000, true, GameCore.Faction.Enemy);
        Assert.Equal(GameCore.StageStates.PlayerDead, StageState);
        Wait(2); // the defeat pause, then the countdown
        Assert.Contains("Continue?\n  10\n  Press [enter] to use a credit", Screen);
        Wait(1.2f);
        // The countdown starts at 10 and drops by one each second.
        Assert.Contains("Continue?\n  9\n", Screen);
        Press("enter");
        Wait(0.5f);
        Assert.Equal(GameCore.StageStates.GameRunning, StageState);
        Assert.True(PlayerAircraft.gameObject.activeInHierarchy);
        Assert.True(PlayerBody.GetComponent<Collider>().enabled); // hittable again
        // The continue restores full health and uses one credit, so the HUD drops from 5 to 4.
        Assert.Equal(1, PlayerHealth.HealthPercentage);
        Assert.Equal(1, Run.UsedCredits);
        Assert.Contains("Credits\n  4\n", Screen);
        Assert.DoesNotContain("Continue?", Screen);

        Wait(1); // past the respawn invulnerability
        PlayerHealth.AlterHealth(-5000, true, GameCore.Faction.Enemy);
        Wait(2);
        Assert.Contains("Continue?", Screen);
        for (int i = 0; i < 10; i++) Press("escape"); // Cancel cuts each second short
        Wait(1.5f);
        // Cancelling through the whole countdown leads to GameOver and the game-over music, and no
        // second credit is spent.
        Assert.Equal(GameCore.StageStates.GameOver, StageState);
        Assert.Contains("GAME OVER", Screen);
        Assert.Equal("bgm_gameover", AudioManager.Instance.GetComponentsInChildren<AudioSource>()[0].clip.name);
        Assert.Equal(1, Run.UsedCredits);
        Wait(5); // the tally, without the bonuses, then the menu
        Assert.Contains("No retry bonus\n  0\n", Screen);
        // After the tally, the menu opens on Restart and offers no Resume.
        Assert.Contains("Menu\n> Restart\n  Main menu\n  Exit game", Screen);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void EscapePausesAndThePauseMenuResumesRestartsAfterAskingAndLeaves()
    {
        StartStage();
        Press("escape");
        // Pausing stops time with a time scale of 0, and resuming sets it back to 1.
        Assert.Equal((GameCore.StageStates.Paused, 0f), (StageState, Time.timeScale));
        Assert.Contains("Menu\n> Resume\n  Restart\n  Main menu\n  Exit game", Screen); // no Next stage
        Press("enter");
        Assert.Equal((GameCore.StageStates.GameRunning, 1f), (StageState, Time.timeScale));

        Press("escape");
        // The current Level object is kept; after the restart is confirmed it compares as false,
        // since Unity treats a destroyed object as false.
        var level = Level;
        ChooseInMenu("Restart");
        Assert.Contains(GameCore.ChoiceDictionary.RestartStageRequest.GetLocalizedString(), Screen);
        AnswerChoice(true);
        Wait(1);
        Assert.False(level); // the scene was loaded again
        WaitForControl();
        Assert.Equal(0, Run.CurrentStageIndex);

        Press("escape");
        ChooseInMenu("Main menu");
        Assert.Equal(GameCore.Scenes.MainMenu, Scene);
        // Leaving mid-run invalidates the run.
        Assert.False(Run.IsValid);
        Assert.False(File.Exists(DataFile("recorddata.json"))); // a stage left unfinished is no record
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void APausedStageStaysStillCancelResumesNoToRestartKeepsThePauseAndExitGameQuits()
    {
        StartStage();
        Press("escape");
        var enemy = GameCore.InstancedEnemies[0].GetComponentInChildren<AircraftBody>().transform;
        float z = enemy.position.z;
        Wait(1);
        // An enemy's z is unchanged after a second of pause, since time is stopped.
        Assert.Equal(z, enemy.position.z);
        Press("escape");
        Assert.Equal(GameCore.StageStates.GameRunning, StageState);
        Press("escape");
        ChooseInMenu("Restart");
        // Answering no to the restart question returns to the paused menu instead of restarting.
        AnswerChoice(false);
        Assert.Equal(GameCore.StageStates.Paused, StageState);
        ChooseInMenu("Exit game");
        Wait(1);
        Assert.True(EngineHost.QuitRequested);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void AfterTheLastWaveTheTallyShowsTimeScoreBonusesAndRank()
    {
        StartStage();
        Assert.True(WaitUntil(() => StageState == GameCore.StageStates.LevelCompleted, 60));
        Assert.Empty(GameCore.InstancedEnemies);
        Wait(1.2f);
        // The fanfare replaces the stage music after the last wave.
        Assert.Equal("bgm_fanfare", AudioManager.Instance.GetComponentsInChildren<AudioSource>()[0].clip.name);
        float z = PlayerBody.transform.position.z;
        Wait(1);
        // Within one second the player flies more than 50 units forward in z.
        Assert.True(PlayerBody.transform.position.z > z + 50); // the fly-out
        Assert.True(WaitUntil(() => Find("FinalScorePanel") != null, 6));
        Assert.Contains("Stage clear!", Screen);
        // Trace: the final score already includes the 150 no-retry bonus, so the stage score shown
        // is the final score minus 150; with no damage bonus, the final score also equals the run
        // score.
        float final = Run.StageScore, stageScore = final - 150; // the bonuses are already in
        Press("enter"); // skips the count
        // The N0 format adds thousands separators so the expected text matches the tally's
        // numbers.
        Assert.Matches(new Regex($"Time\n  \\d\\d:\\d\\d\n  Stage score\n  {stageScore:N0}\n  No damage bonus\n  0\n  No retry bonus\n  150\n  " +
            $"Final score\n  {final:N0}\n  Run score\n  {final:N0}\n"), Screen); // hit on the way: no no-damage bonus
        Wait(0.2f);
        // The rank is the last reward whose minimum the integer final score exceeds; only that
        // rank's image is fully opaque.
        string rank = Run.GetCurrentStage().Rewards.Last(r => (int)final > r.MinimumScore).Rank.Rank;
        foreach (var r in new[] { "S", "A", "B", "C" })
            Assert.Equal(r == rank ? 1 : 0, Find("Rank" + r).GetComponent<Image>().color.a);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void BetweenStagesACardRaisesThatPartsLevelForTheScoreAndIsRefusedWhenTooDear()
    {
        StartStage(1); // Hard: each hit taken costs more score
        FinishStage();
        var aircraft = PlayerAircraft;
        // The shop offers six cards, one for each part of the aircraft.
        Assert.Equal(6, All<UIPowerUpCard>().Length);
        Assert.Contains("> Falcon Fuselage\n> Level 0 > 1\n", Screen);
        Assert.Contains("Upgrade Cost: 100", Screen); // Military: 100 + 20 x level + 5 x level², each part at level 0
        int score = (int)(Run.AvailableScore + Run.StageScore);
        // With every part at level 0 each card costs 100, so a score from 100 to 599 buys at least
        // one card and at most five.
        Assert.InRange(score, 100, 599); // enough for some cards, not for all six
        BuyCards("Falcon Fuselage");
        Assert.Equal((1, 0), (aircraft.BodyLevel, aircraft.Data.BodyLevel)); // for this run: the aircraft data keeps level 0
        // The 100 paid comes off the run score shown on screen.
        Assert.Contains($"Run score\n  {score - 100:N0}\n", Screen);

        BuyCards("Swept Wings", "Machine Gun", "Homing Missiles", "Flak Screen", "Barrage");
        // Trace: each card bought removes 100 until the score runs short, so score % 100 is left
        // and score / 100 cards read "Sold out"; e.g. 370 buys three cards and leaves 70. Barrage
        // comes last in the order, so it is the one refused.
        Assert.Equal(score % 100, (int)(Run.AvailableScore + Run.StageScore)); // 100 a card while the score paid
        Assert.Equal(score / 100, Screen.Split('\n').Count(l => l.EndsWith("Sold out")));
        Assert.Equal(0, aircraft.SpecialActionLevel); // the last one refused
        Assert.Contains("> Barrage\n", Screen); // still on sale
        Press("escape");
        Wait(0.5f);
        // Escape leaves the cards for the menu, which now opens on Next stage.
        Assert.Contains("Menu\n> Next stage\n  Restart\n  Main menu\n  Exit game", Screen);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void NextStagePlaysWithTheBoughtLevelsAndTheRunEndsInTheRecordAndTheRanking()
    {
        PlayFirstStageAndGoOn("Falcon Fuselage");
        // Stage two, Ocean Strike, opens in back view.
        Assert.Equal("Ocean Strike", Run.GetCurrentStage().StageName);
        Assert.Equal(GameCore.View.BackView, GameCore.CurrentFlightMode);
        Assert.Equal(1, Run.PlayerAircraft.BodyLevel);
        Assert.Equal(1, PlayerAircraft.BodyLevel); // rebuilt from the run's data
        float banked = Run.CumulativeScore;
        // The available score is the banked score minus the 100 spent on the body card, and the
        // stage score restarts at 0.
        Assert.Equal(banked - 100, Run.AvailableScore);
        Assert.Equal(0, Run.StageScore);

        Assert.True(WaitUntil(() => Find("Congratulations") != null, 90)); // the last stage's tally
        Assert.Contains("Congratulations! Run complete!", Screen);
        Assert.DoesNotContain("Stage clear!", Screen);
        FinishStage(); // the last stage: no power-ups, the menu
        Assert.Empty(All<UIPowerUpCard>());
        // The run total is the banked score plus the last stage's score.
        int total = (int)(banked + Run.StageScore);
        ChooseInMenu("Main menu");
        Assert.Equal(GameCore.Scenes.MainMenu, Scene);
        Assert.True(File.Exists(DataFile("recorddata.json")));
        var record = RecordDataList.Load().List.Single();
        // One record holds pilot Ace, Hornet, the total and two stages completed; the same total
        // becomes the best arcade score.
        Assert.Equal(("Ace", "Hornet", total, 2), (record.Pilot.Name, record.AicraftName, record.Score, record.LevelCompleted));
        Assert.Equal(total, Saved.BestArcadeScore);

        ChooseInMenu("Ranking");
        Assert.Equal(GameCore.Scenes.ArcadeRanking, Scene);
        // The ranking row shows name, aircraft and stage count, then the total after any lines in
        // between.
        Assert.Matches(new Regex($"Ace\n  Hornet\n  2\n(.*\n)*  {total}\n"), Screen);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ARunLostInStageTwoRecordsTheBankedScoreAndOneStage()
    {
        PlayFirstStageAndGoOn();
        // Death comes in stage two with no credit spent, so the record keeps only the banked score
        // and one completed stage.
        int banked = (int)Run.CumulativeScore;
        PlayerHealth.AlterHealth(-5000, true, GameCore.Faction.Enemy);
        Wait(2);
        for (int i = 0; i < 10; i++) Press("escape"); // no credit used
        Assert.True(WaitUntil(() => Object.FindObjectOfType<LevelMenuNavigator>() != null, 10));
        Wait(0.5f);
        ChooseInMenu("Main menu");
        var record = RecordDataList.Load().List.Single();
        Assert.Equal((banked, 1), (record.Score, record.LevelCompleted));
        Assert.Empty(EngineHost.Errors);
    }
}

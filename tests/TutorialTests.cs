/*
 * Walks a new pilot through the tutorial stage by keys. Read waits for each guide message, skips
 * its typing, checks speaker, text and pointer arrow, then closes it. Between messages the test
 * checks which input actions are enabled, that the player can't be hurt, and that flying moves the
 * aircraft and firing damages the drone. Finishing the stage returns to the main menu, marks the
 * tutorial as seen in Saved.EventKeys and writes no ranking record.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The tutorial: offered to a new pilot on the first start and on the main menu's Tutorial button.</summary>
public class TutorialTests : GameTest
{
    /// <summary>
    /// Searched anew on each read, so a wait on Arrows.Length sees arrows being removed.
    /// </summary>
    static ArrowAnimator[] Arrows => Object.FindObjectsOfType<ArrowAnimator>();
    /// <summary>
    /// The HUD elements an arrow may point at; Read picks the one nearest the arrow.
    /// </summary>
    static readonly string[] HudTags = { "Player1_Health", "Player1_Coins", "Player1_Score", "Player1_Multiplier", "Player1_Weapon", "Player1_Evasion", "Player1_Special" };

    /// <summary>Waits for the message to start typing, skips the typing (enter), checks speaker, whole text and the
    /// arrow (beside the HUD element with that tag, nearer to it than to any other), then closes it (enter).</summary>
    static void Read(string speaker, string text, string arrowAt = null)
    {
        // Messages are indented by two spaces on screen, and matching the first 12 characters
        // catches the text while it is still typing, so every text passed here must be at least
        // that long.
        Assert.True(WaitUntil(() => Screen.Contains("  " + text.Substring(0, 12)), 30), "no message: " + text);
        Press("enter");
        // The whole text is on screen only after the first enter has finished the typing.
        Assert.Contains("  " + speaker + "\n  " + text + "\n  [enter]\n", Screen);
        if (arrowAt != null)
        {
            var arrow = Assert.Single(Arrows).transform;
            Assert.True(arrow.parent.CompareTag("MainCanvas"));
            Assert.Equal(arrowAt, HudTags.OrderBy(t => (GameObject.FindGameObjectWithTag(t).transform.position - arrow.position).magnitude).First());
        }
        Press("enter");
    }

    [Fact]
    public void TheTutorialLeadsANewPilotThroughMovingAndFiringAndReturnsToTheMainMenu()
    {
        EnterMainMenu(tutorial: true);
        Assert.True(WaitUntil(() => Scene == GameCore.Scenes.GameLevel, 3));
        Assert.Equal(RunData.RunModes.Tutorial, Run.RunMode);
        Assert.Equal("Flight Training", Run.GetCurrentStage().StageName);

        Read("Soraku", "Welcome to flight training! Nothing can shoot you down here, so relax and follow my lead.");
        // While the guide talks, the player is immortal and movement input is off.
        Assert.True(PlayerHealth.IsImmortal);
        Assert.False(GameCore.PlayerInput.Level.Move.enabled);
        Read("Ace", "Ready when you are, Soraku!");
        Read("Soraku", "This bar is your health. When it runs out you lose a credit, so keep an eye on it.", "Player1_Health");
        Read("Soraku", "Your score goes here. Every hit and every enemy shot down adds to it.", "Player1_Score");
        Read("Soraku", "This is your multiplier. Keep hitting enemies without getting hurt and it grows.", "Player1_Multiplier");
        Read("Soraku", "These are your credits: each one lets you carry on after being shot down.", "Player1_Coins");
        Read("Soraku", "Let's fly! Move with [upArrow], [downArrow], [leftArrow], [rightArrow], [w], [s], [a], [d] and make a few turns.");
        Assert.True(WaitUntil(() => Arrows.Length == 0, 1));

        // Moving: only Move (and Pause) answer; the guide waits for 20 units of flight.
        Assert.True(WaitUntil(() => GameCore.PlayerInput.Level.Move.enabled, 1));
        Assert.False(GameCore.PlayerInput.Level.PrimaryFire.enabled);
        Assert.Contains("[upArrow] / [downArrow] / [leftArrow] / [rightArrow] / [w] / [s] / [a] / [d]: Move", Screen);
        Press("escape"); // Pause answers in this step
        Assert.Contains("> Resume\n", Screen);
        Press("enter");
        Assert.DoesNotContain("Resume", Screen);
        Wait(1);
        // The player still sits at the origin after a second with no key held.
        Assert.Equal(Vector3.zero, PlayerBody.transform.position);
        Keyboard().Hold("rightArrow");
        Wait(0.5f);
        Assert.True(PlayerBody.transform.position.x > 5);
        Keyboard().Release("rightArrow");
        Keyboard().Hold("leftArrow");
        // Holding left keeps the aircraft flying until the guide's next line appears, which shows
        // that the required flight is done.
        Read("Ace", "The controls feel great!");
        Keyboard().Release("leftArrow");
        // Once the moving step ends, the aircraft is put back at the origin.
        Assert.True(WaitUntil(() => PlayerBody.transform.position == Vector3.zero, 2)); // ResetPlayerPosition

        Read("Soraku", "This bar shows your primary weapon. Hold [space], [leftButton] to fire and shoot down the drone ahead!", "Player1_Weapon");
        Assert.True(WaitUntil(() => Arrows.Length == 0, 1));
        Assert.True(WaitUntil(() => GameCore.InstancedEnemies.Count == 1, 1));
        var drone = GameCore.InstancedEnemies[0].GetComponent<Health>();
        Assert.True(GameCore.PlayerInput.Level.PrimaryFire.enabled);
        // Auto-fire is off, so firing needs the space key held.
        Assert.False(Object.FindObjectOfType<PlayerInputHandler>().IsAutoFireOn);
        Keyboard().Hold("space");
        // The drone counts as hit if it is gone or below full health within 4 s.
        Assert.True(WaitUntil(() => drone == null || drone.HealthPercentage < 1, 4), "the shots never hit the drone");
        Keyboard().Release("space");
        Assert.True(Run.StageScore > 0);

        Read("Soraku", "Here is your shield. Raise it with [c] when enemy fire comes your way.", "Player1_Evasion");
        Assert.Empty(GameCore.InstancedEnemies); // DamageEnemies finished what was left
        Read("Soraku", "And this is your special action: when it is charged, unleash it with [v].", "Player1_Special");
        Read("Soraku", "That's all for now. You're ready for a real mission, pilot. Good luck!");
        Assert.True(WaitUntil(() => Arrows.Length == 0, 1));
        // At the end immortality is lifted at full health, and the special and shield actions come
        // on.
        Assert.False(PlayerHealth.IsImmortal);
        Assert.Equal(1, PlayerHealth.HealthPercentage);
        Assert.True(WaitUntil(() => GameCore.PlayerInput.Level.SpecialFire.enabled && GameCore.PlayerInput.Level.ShieldEvasion.enabled, 1));

        FinishStage();
        ChooseInMenu("Next stage");
        Assert.True(WaitUntil(() => Scene == GameCore.Scenes.MainMenu, 3));
        Wait(1);
        Assert.Contains("> Arcade Mode", Screen);
        // A tutorial run leaves no ranking record but marks the first event key as seen.
        Assert.False(File.Exists(DataFile("recorddata.json")));
        Assert.True(Saved.EventKeys[0]);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void TheMainMenusTutorialButtonStartsTheTutorial()
    {
        EnterMainMenu();
        ChooseInMenu("Tutorial");
        Assert.Equal((GameCore.Scenes.GameLevel, RunData.RunModes.Tutorial), (Scene, Run.RunMode));
        Read("Soraku", "Welcome to flight training! Nothing can shoot you down here, so relax and follow my lead.");
        Assert.Empty(EngineHost.Errors);
    }

    /// <summary>
    /// This method, named Keyboard, hides the Input System type inside the class, so the type is
    /// written in full.
    /// </summary>
    static UnityEngine.InputSystem.Keyboard Keyboard() => UnityEngine.InputSystem.Keyboard.current;
}

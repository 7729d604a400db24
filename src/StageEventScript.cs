/*
 * Runs numbered stage events. Run maps each Scripts value to one action: placing the tutorial
 * arrow beside a tagged HUD element, removing that arrow, damaging every enemy, or turning off the
 * player's autofire. Values without a case do nothing. Placing an arrow first destroys one object
 * found by the TutorialArrow tag, then instantiates the arrow prefab on the main canvas.
 */
using UnityEngine;
using static GameCore;

public static class StageEventScript {
    const float ArrowSpacing = 10f;

    /// <summary>
    /// The explicit numbers, not declaration order, define each script. For example, Weapon is 3
    /// and Health is 4 though Health is declared first, so an int cast to Scripts depends on these
    /// exact values.
    /// </summary>
    public enum Scripts {
        DisplayTutorialArrow_Evasion	= 1,
        DisplayTutorialArrow_Score		= 2,
        DisplayTutorialArrow_Health		= 4,
        DisplayTutorialArrow_Weapon		= 3,
        DisplayTutorialArrow_Coins		= 8,
        DisplayTutorialArrow_Multiplier	= 9,
        DisplayTutorialArrow_Special	= 10,
        HideArrow = 5,
        DamageEnemies = 6,
        DisableAutoFire = 7
    }

    /// <summary>
    /// Which side of the target the arrow sits on. RightBottom is diagonal, below and to the right.
    /// </summary>
    enum ArrowPositions {
        Right,
        RightBottom,
        Bottom
    }

    public static void Run(Scripts script) {
        switch (script) {
            case Scripts.DisplayTutorialArrow_Health:
                DisplayTutorialArrow("Player1_Health", ArrowPositions.Right);
                break;
            case Scripts.DisplayTutorialArrow_Coins:
                DisplayTutorialArrow("Player1_Coins", ArrowPositions.Bottom);
                break;
            case Scripts.DisplayTutorialArrow_Score:
                DisplayTutorialArrow("Player1_Score", ArrowPositions.Bottom);
                break;
            case Scripts.DisplayTutorialArrow_Multiplier:
                DisplayTutorialArrow("Player1_Multiplier", ArrowPositions.RightBottom);
                break;
            case Scripts.DisplayTutorialArrow_Weapon:
                DisplayTutorialArrow("Player1_Weapon", ArrowPositions.Right);
                break;
            case Scripts.DisplayTutorialArrow_Evasion:
                DisplayTutorialArrow("Player1_Evasion", ArrowPositions.Right);
                break;
            case Scripts.DisplayTutorialArrow_Special:
                DisplayTutorialArrow("Player1_Special", ArrowPositions.Right);
                break;
            case Scripts.HideArrow:
                HideTutorialArrow();
                break;
            case Scripts.DamageEnemies:
                DamageEnemies();
                break;
            case Scripts.DisableAutoFire:
                DisableAutofire();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Places the tutorial arrow beside any HUD element found by tag,
    /// replacing any arrow already shown.
    /// </summary>
    static void DisplayTutorialArrow(string tag, ArrowPositions arrowPos) {
        Canvas canvas = GameObject.FindGameObjectWithTag("MainCanvas").GetComponent<Canvas>();
        GameObject arrowObj = GameObject.FindGameObjectWithTag("TutorialArrow");
        // GetComponentInChildren also checks the tagged object itself, so a UI element carrying
        // its own RectTransform is its own target.
        RectTransform target = GameObject.FindGameObjectWithTag(tag).GetComponentInChildren<RectTransform>();
        if (arrowObj != null) {
            GameObject.Destroy(arrowObj);
        }

        // Positions start at the target's pivot and are shifted to an edge. For example, width 100
        // with pivot.x 0.5 gives 100 * 0.5 + 10 = 60 to the right.
        float posX = target.position.x;
        float posY = target.position.y;
        Quaternion rotation = Quaternion.identity;

        if (arrowPos == ArrowPositions.Right) {
            posX += target.rect.width * (1f - target.pivot.x) + ArrowSpacing;
            // Shifts from the pivot to the vertical centre. For example, height 40 with pivot.y 0
            // adds 20.
            posY += target.rect.height * (0.5f - target.pivot.y);
            rotation = Quaternion.Euler(0f, 0f, 0f);
        }
        else if (arrowPos == ArrowPositions.RightBottom) {
            posX += target.rect.width * (1f - target.pivot.x) + ArrowSpacing;
            // Moves down by height * (1 - pivot.y) plus spacing, so height 40 with pivot.y 0.5
            // moves down 30. The -45 degree Z rotation turns the prefab clockwise for the
            // diagonal.
            posY -= target.rect.height * (1f - target.pivot.y) + ArrowSpacing;
            rotation = Quaternion.Euler(0f, 0f, -45f);
        }
        else if (arrowPos == ArrowPositions.Bottom) {
            posX += target.rect.width * (0.5f - target.pivot.x);
            posY -= target.rect.height * (1f - target.pivot.y) + ArrowSpacing;
            // -90 degrees about Z turns the prefab a quarter turn clockwise relative to the Right
            // placement.
            rotation = Quaternion.Euler(0f, 0f, -90f);
        }

        // The position is in world space, and the arrow is parented to the main canvas so it
        // renders with the HUD.
        GameObject.Instantiate(GameCore.PrefabArrow, new Vector3(posX, posY), rotation, canvas.transform);
    }

    static void HideTutorialArrow() {
        GameObject arrowObj = GameObject.FindGameObjectWithTag("TutorialArrow");
        if (arrowObj != null) {
            GameObject.Destroy(arrowObj);
        }
    }

    /// <summary>
    /// Only active objects with EnemyInputHandler are found. Each one that also has a Health
    /// component gets -9999 through AlterHealth credited to Faction.Player, and others are skipped.
    /// </summary>
    static void DamageEnemies() {
        var enemies = GameObject.FindObjectsOfType<EnemyInputHandler>();
        foreach (EnemyInputHandler eih in enemies) {
            Health enemyHealth = eih.GetComponent<Health>();
            if (enemyHealth != null) {
                enemyHealth.AlterHealth(-9999f, true, Faction.Player);
            }
        }
    }

    /// <summary>
    /// FindObjectOfType returns a single handler, so with several players only one found has
    /// autofire turned off.
    /// </summary>
    static void DisableAutofire() {
        PlayerInputHandler pih = GameObject.FindObjectOfType<PlayerInputHandler>();
        if (pih != null) {
            pih.IsAutoFireOn = false;
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// LevelMenuNavigator class to manage the level menu within the game
/// </summary>
public class LevelMenuNavigator : MenuNavigator
{
    [SerializeField] private LevelManager stageManager;
    [SerializeField] private Button resumeButton;
    [SerializeField] private Button nextLevelButton;
    [SerializeField] private Button goToMenuButton;


    /// <summary>
    /// Shows only the buttons that fit the current stage state
    /// </summary>
    protected override void OnEnable()
    {
        // Buttons to display only on their coresponding events
        resumeButton.gameObject.SetActive(stageManager.StageState == GameCore.StageStates.Paused);
        // The go-to-menu button has no rule here, so it keeps whatever active state it was given
        // in the scene.
        nextLevelButton.gameObject.SetActive(stageManager.StageState == GameCore.StageStates.LevelCompleted);

        // Buttons are set before the base call runs, so anything it does on enable sees the final
        // button set.
        base.OnEnable();
    }

}

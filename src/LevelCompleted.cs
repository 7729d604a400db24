/*
 * Awake shows the level-complete text on normal stages and the congratulation text on the run's
 * last stage, before the first frame.
 */
using TMPro;
using UnityEngine;

public class LevelCompleted : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI levelCompletedText;
    [SerializeField] private TextMeshProUGUI congratulationText;

    protected void Awake()
    {
        bool finalStage = GameCore.CurrentRunData.IsLastStage;

        levelCompletedText.gameObject.SetActive(!finalStage);
        congratulationText.gameObject.SetActive(finalStage);
    }
}

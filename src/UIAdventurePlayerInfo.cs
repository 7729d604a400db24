/*
 * Shows the current pilot's adventure score with grouped digits, on Start and on each Refresh.
 */
using TMPro;
using UnityEngine;

public class UIAdventurePlayerInfo : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI scoreText;

    void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        scoreText.text = GameCore.CurrentPilot.AdventureData.Score.ToString("N0");
    }
}

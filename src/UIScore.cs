/*
 * Runs the in-game score HUD: every frame it mirrors the current run's score, multiplier and
 * gauge, while a coroutine lowers the multiplier on a fixed interval for as long as the object
 * stays active.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIScore : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI scoreText, multiplierText;
    [SerializeField] private Slider bonusSlider;

    private void Start()
    {
        StartCoroutine(DropMultiplier());
    }

    void Update()
    {
        scoreText.text = GameCore.CurrentRunData.StageScore.ToString("N0");
        multiplierText.text = "x" + GameCore.CurrentRunData.MultiplierValue.ToString("N1");
        // The gauge is shown modulo 100, so a gauge of 250 fills the slider to 50.
        bonusSlider.value = GameCore.CurrentRunData.MultiplierGauge % 100;
    }

    IEnumerator DropMultiplier()
    {
        while (true)
        {
            // Each wait lasts GameCore.MultiplierDropTime seconds, and the drop rate is passed to
            // AlterMultiplier unchanged.
            yield return new WaitForSeconds(GameCore.MultiplierDropTime);
            GameCore.CurrentRunData.AlterMultiplier(GameCore.MultiplierDropRate);
        }
    }
}

/*
 * Fills a report panel with old and new scores and ranks, the fusion gain and up to four reward
 * rows.
 */
using TMPro;
using UnityEngine;

public class RewardReportHandler : UIPanel
{
    [SerializeField] private TextMeshProUGUI oldScoreText;
    [SerializeField] private TextMeshProUGUI newScoreText;
    [SerializeField] private TextMeshProUGUI oldRankText;
    [SerializeField] private TextMeshProUGUI newRankText;
    [SerializeField] private TextMeshProUGUI oldFusionText;
    [SerializeField] private TextMeshProUGUI newFusionText;

    [SerializeField] private StageRewardDisplay reward_1;
    [SerializeField] private StageRewardDisplay reward_2;
    [SerializeField] private StageRewardDisplay reward_3;
    [SerializeField] private StageRewardDisplay reward_4;

    public void FillData(int oldScore, int newScore, string oldRank, string newRank, int oldFusion, int newFusion,
        StageReward reward1 = null, StageReward reward2 = null, StageReward reward3 = null, StageReward reward4 = null)
    {
        // "N0" groups digits with no decimals, per the current culture: 12345 gives "12,345" in
        // English.
        oldScoreText.text = oldScore.ToString("N0");
        newScoreText.text = newScore.ToString("N0");
        oldRankText.text = oldRank;
        newRankText.text = newRank;
        // Only the difference is shown: old 120 and new 150 give "30".
        newFusionText.text = (newFusion - oldFusion).ToString("N0");

        // An omitted reward is null, which Fill turns into blank texts.
        reward_1.Fill(reward1);
        reward_2.Fill(reward2);
        reward_3.Fill(reward3);
        reward_4.Fill(reward4);
    }
}

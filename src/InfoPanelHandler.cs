/*
 * Fills the stage info panel for one stage: its name, the current pilot's best score on it, and
 * one reward display per rank letter.
 */
using UnityEngine;
using TMPro;
using static GameCore;

public class InfoPanelHandler : UIPanel
{
    [SerializeField]
    private TextMeshProUGUI stageNameText;
    [SerializeField]
    private TextMeshProUGUI maxScoreText;
    [SerializeField]
    private StageRewardDisplay rankSReward;
    [SerializeField]
    private StageRewardDisplay rankAReward;
    [SerializeField]
    private StageRewardDisplay rankBReward;
    [SerializeField]
    private StageRewardDisplay rankCReward;

    public void FillData(LevelStats stage) {
        // A null stage leaves every field of the panel as it was.
        if (stage == null) {
            return;
        }
        // Status is null for a stage the pilot has never played; the score text then shows 0.
        StageStatusData status = CurrentPilot.AdventureData.StageStatuses.Find(x => x.StageID == stage.StageID);

        if (stageNameText != null) {
            stageNameText.text = stage.StageName;
        }

        if (maxScoreText != null) {
            // N0 adds group separators and no decimals, for example 12345 becomes 12,345 under an
            // English culture.
            maxScoreText.text = (status?.MaxScore ?? 0).ToString("N0");
        }

        // Rewards are routed by rank letter and any other letter is ignored. A rank with no reward
        // in this stage leaves its display holding whatever an earlier fill put there.
        foreach (StageReward reward in stage.Rewards) {
            if (reward.Rank.Rank == "C") {
                rankCReward.Fill(reward);
            }
            else if (reward.Rank.Rank == "B") {
                rankBReward.Fill(reward);
            }
            else if (reward.Rank.Rank == "A") {
                rankAReward.Fill(reward);
            }
            else if (reward.Rank.Rank == "S") {
                rankSReward.Fill(reward);
            }
        }
    }
}

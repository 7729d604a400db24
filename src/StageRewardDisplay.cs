/*
 * Shows one stage reward, either as a full row with rank, minimum score and reward or as the
 * reward text alone, chosen by displayOnlyReward in Start. Fill writes both views every time, so
 * switching views needs no refill.
 */
using UnityEngine;
using TMPro;

public class StageRewardDisplay : MonoBehaviour
{
    [SerializeField] private GameObject fullView;
    [SerializeField] private TextMeshProUGUI rankText;
    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private TextMeshProUGUI rewardText;
    [SerializeField] private GameObject onlyRewardView;
    [SerializeField] private TextMeshProUGUI onlyRewardText;
    [SerializeField] private bool displayOnlyReward = false;

    private void Start()
    {
        fullView.SetActive(!displayOnlyReward);
        onlyRewardView.SetActive(displayOnlyReward);
    }

    public void Fill(StageReward reward)
    {
        // A null reward blanks all four texts, leaving an empty row.
        if (reward == null)
        {
            rankText.text = "";
            scoreText.text = "";
            rewardText.text = "";
            onlyRewardText.text = "";
            return;
        }
        rankText.text = reward.Rank.Rank;
        scoreText.text = reward.MinimumScore.ToString("N0");
        // Only the first kind present is shown, in this order: aircraft part, stage, slot count,
        // score; if none apply, the reward text is empty.
        if (reward.AircraftPart != null)
        {
            var partType = "";
            if (reward.AircraftPart is AircraftBodyData) partType = GameCore.StatsDictionary.Body.GetLocalizedString();
            else if (reward.AircraftPart is AircraftWingsData) partType = GameCore.StatsDictionary.Wings.GetLocalizedString();
            else if (reward.AircraftPart is AircraftWeaponData)
            {
                // Weapons are labelled by slot: Primary gets the primary label, and any other slot
                // gets the secondary one.
                if ((reward.AircraftPart as AircraftWeaponData).Slot == AircraftWeaponData.WeaponSlot.Primary) partType = GameCore.StatsDictionary.PrimaryWeapon.GetLocalizedString();
                else partType = GameCore.StatsDictionary.SecondaryWeapon.GetLocalizedString();
            }
            else if (reward.AircraftPart is AircraftShieldData) partType = GameCore.StatsDictionary.Shield.GetLocalizedString();
            else if (reward.AircraftPart is SpecialActionData) partType = GameCore.StatsDictionary.SpecialAction.GetLocalizedString();
            else Debug.Log("Aircraft Part Not Handled!");

            // An unhandled part type leaves the label empty, giving ": " followed by the part
            // name.
            rewardText.text = partType + ": " + reward.AircraftPart.Name.GetLocalizedString();
        }
        else if (reward.Stage != null)
        {
            rewardText.text = GameCore.StatsDictionary.RewardStage.GetLocalizedString() + ": " + reward.Stage.StageName;
        }
        else if (reward.AircraftSlot > 0)
        {
            // Two slots give "+2 " followed by the localized slot label.
            rewardText.text = "+" + reward.AircraftSlot.ToString() + " " + GameCore.StatsDictionary.RewardSlot.GetLocalizedString();
        }
        else if (reward.Score > 0)
        {
            rewardText.text = "+" + reward.Score.ToString("N0") + " " + GameCore.StatsDictionary.RewardScore.GetLocalizedString();
        }
        else rewardText.text = "";

        // Mirrors the reward text so that either view shows the same reward.
        onlyRewardText.text = rewardText.text;
    }
}

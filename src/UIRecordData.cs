/*
 * Fills one saved run record row: pilot avatar and name, aircraft, levels completed, difficulty,
 * date and score.
 */
using UnityEngine;
using static GameCore;
using TMPro;
public class UIRecordData : MonoBehaviour
{
    [SerializeField] private UIAvatar uiAvatar;
    [SerializeField] private TextMeshProUGUI pilotNameText, aircraftNameText, levelsCompletedText, difficultyText, recordDateText, scoreText;
    public void Initialize(RecordData recordData)
    {
        uiAvatar.Initialize(AvatarListDB.GetAvatarByID(recordData.Pilot.AvatarID));
        pilotNameText.text = recordData.Pilot.Name;
        aircraftNameText.text = recordData.AicraftName;
        levelsCompletedText.text = recordData.LevelCompleted.ToString();
        // The difficulty is looked up by ID in GameDifficultiesDB so its localized name is shown
        // instead of the stored ID.
        difficultyText.text = GameDifficultiesDB.List.Find(x => x.ID == recordData.Difficulty).Name.GetLocalizedString();
        // The stored date is converted to local time, then formatted with the current culture's
        // default format.
        recordDateText.text = recordData.Date.AsDateTime().ToLocalTime().ToString();
        scoreText.text = recordData.Score.ToString();
    }
}

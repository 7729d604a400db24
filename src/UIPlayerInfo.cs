/*
 * Fills the pilot avatar and name widgets once at startup from GameCore's current pilot.
 */
using static GameCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerInfo : MonoBehaviour
{
    [SerializeField] private Image avatarImage;
    [SerializeField] private TextMeshProUGUI nameText;
    void Start()
    {
        if (avatarImage != null)
        {
            // An avatar ID with no match leaves the sprite null instead of throwing.
            avatarImage.sprite = AvatarListDB.GetAvatarByID(CurrentPilot.AvatarID)?.Icon;
        }
            
        if (nameText != null) nameText.text = CurrentPilot.Name;
    }
}

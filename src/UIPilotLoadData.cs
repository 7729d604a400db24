using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static GameCore;

/// <summary>
/// One row of the load-pilot list: the pilot's avatar, name, play time and dates. Clicking or
/// submitting the Button on the same object raises PilotSelected.
/// </summary>
[RequireComponent(typeof(Button))]
public class UIPilotLoadData : MonoBehaviour
{
    [SerializeField] private Image avatarImage;
    [SerializeField] private TextMeshProUGUI pilotNameText;
    [SerializeField] private TextMeshProUGUI playTimeText;
    [SerializeField] private TextMeshProUGUI creationDateText;
    [SerializeField] private TextMeshProUGUI lastLoadedDateText;

    public delegate void PilotDataDelegate(PilotData pilotData);
    public event PilotDataDelegate PilotSelected;

    /// <summary>
    /// The pilot shown in the row.
    /// </summary>
    public PilotData PilotData { get; private set; }

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(() => PilotSelected?.Invoke(PilotData));
    }

    public void Initialize(PilotData pilotData)
    {
        PilotData = pilotData;

        // A missing avatar ID leaves the sprite null instead of throwing.
        avatarImage.sprite = AvatarListDB.GetAvatarByID(pilotData.AvatarID)?.Icon;
        pilotNameText.text = pilotData.Name;

        TimeSpan playTime = TimeSpan.FromSeconds(pilotData.PlayTime);
        playTimeText.text = $"{(int)playTime.TotalHours}:{playTime.Minutes:00}:{playTime.Seconds:00}";

        // Dates are stored in UTC and shown in local time.
        creationDateText.text = pilotData.CreationTime?.AsDateTime().ToLocalTime().ToShortDateString();
        lastLoadedDateText.text = pilotData.LastTimeLoaded?.AsDateTime().ToLocalTime().ToString();
    }
}

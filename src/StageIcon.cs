/*
 * Shows a stage's lock state and best earned rank by toggling child icons. Start looks up the
 * current pilot's saved status for the configured stage; Refresh then shows the lock and at most
 * one rank icon.
 */
using TMPro;
using UnityEngine;

public class StageIcon : MonoBehaviour
{
	[SerializeField]
	private LevelStats stage;

	[SerializeField]
	private GameObject lockIcon;

	[SerializeField]
	private GameObject rankSIcon;

	[SerializeField]
	private GameObject rankAIcon;

	[SerializeField]
	private GameObject rankBIcon;

	[SerializeField]
	private GameObject rankCIcon;

	private StageStatusData statusData;

	public LevelStats Stage
	{
		get
		{
			return stage;
		}
		private set
		{
			stage = value;
			Refresh();
		}
	}

	public bool IsUnlocked
	{
		get
		{
			return statusData != null && statusData.Unlocked;
		}
	}

	protected void Start()
	{
		// Null when no saved status matches; Refresh then changes nothing and IsUnlocked stays
		// false.
		statusData = GameCore.CurrentPilot.AdventureData.StageStatuses.Find((StageStatusData x) => x.StageID == stage.StageID);
		Refresh();
	}

	public void Refresh()
	{
		if (!(stage == null) && statusData != null)
		{
			lockIcon.SetActive(!statusData.Unlocked);
			rankSIcon.SetActive(value: false);
			rankAIcon.SetActive(value: false);
			rankBIcon.SetActive(value: false);
			rankCIcon.SetActive(value: false);
			for (int i = stage.Rewards.Count - 1; i >= 0; i--)
			{
				StageReward stageReward = stage.Rewards[i];
				// Strictly greater: a MaxScore of 500 skips a reward needing 500 but takes one
				// needing 400, and i = -1 stops the backward scan there.
				if (statusData.MaxScore > stageReward.MinimumScore)
				{
					i = -1;
					if (stageReward.Rank.Rank == "S")
					{
						rankSIcon.SetActive(value: true);
					}
					else if (stageReward.Rank.Rank == "A")
					{
						rankAIcon.SetActive(value: true);
					}
					else if (stageReward.Rank.Rank == "B")
					{
						rankBIcon.SetActive(value: true);
					}
					else if (stageReward.Rank.Rank == "C")
					{
						rankCIcon.SetActive(value: true);
					}
				}
			}
		}
	}
}

/*
 * Pairs an aircraft part's data with a level, both set once in the constructor.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AircraftPartMenuItem
{
	[HideInInspector]
	public AircraftPartData ItemData;

	[HideInInspector]
	public int ItemLevel;

	public AircraftPartMenuItem(AircraftPartData part, int itemLevel)
	{
		ItemData = part;
		ItemLevel = itemLevel;
	}
}

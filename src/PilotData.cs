/*
 * Serializable pilot profile: a GUID identity made on construction, play statistics, load times,
 * adventure progress and a growable list of event flags.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PilotData : IComparable<PilotData>
{
    public string ID;
    public string Name;
    public int AvatarID;

    public int PlayTime;
    public int BestArcadeScore;
    public DateAndTime CreationTime;
    public DateAndTime LastTimeLoaded;
    public AdventureData AdventureData;

    public List<bool> EventKeys = new List<bool>();

    public PilotData()
    {
        ID = Guid.NewGuid().ToString();
    }

    /// <summary>
    /// Pads EventKeys with false up to index key before reading it, so a key never seen before
    /// reads as false.
    /// </summary>
    public bool CheckKey(int key)
    {
        if (EventKeys.Count <= key)
        {
            for (int i = EventKeys.Count; i <= key; i++)
            {
                EventKeys.Add(false);
            }
        }

        return EventKeys[key];
    }

    /// <summary>
    /// Swapping the operands and negating cancel out, so pilots sort most recently loaded first.
    /// </summary>
    public int CompareTo(PilotData other)
    {
        return other.LastTimeLoaded.CompareTo(LastTimeLoaded) * -1;
    }
}

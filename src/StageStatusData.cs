/*
 * Serializable progress of one stage: best score and unlock state, keyed by StageID.
 */
using System;

[Serializable]
public class StageStatusData
{
    public string StageID;
    public int MaxScore;
    public bool Unlocked;
}

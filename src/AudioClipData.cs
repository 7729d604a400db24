/*
 * Asset pairing an audio clip with a start point and a loop window. Its protected setters keep
 * clipStart ≤ loopStart ≤ loopEnd by moving the neighbouring values along; values entered directly
 * in the inspector skip these setters.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/AudioClipData")]
public class AudioClipData : ScriptableObject
{
    [SerializeField]
    protected AudioClip clip;
    [SerializeField]
    protected float clipStart;
    [SerializeField]
    protected float loopStart;
    [SerializeField]
    protected float loopEnd;

    public AudioClip Clip { get => clip; protected set => clip = value; }
    public float ClipStart
    { 
        get => clipStart;
        protected set
        {
            clipStart = value;

            // This goes through the LoopStart property, so raising the start also drags loopEnd
            // up. For example, with 2, 3 and 5, setting ClipStart to 6 gives 6, 6 and 6.
            if (clipStart > loopStart)
                LoopStart = clipStart;
        }
    }
    public float LoopStart
    {
        get => loopStart;
        protected set
        {
            loopStart = value;

            if (loopStart > loopEnd)
                loopEnd = loopStart;

            // Lowering loopStart below clipStart pulls clipStart down to match.
            if (loopStart < clipStart)
                clipStart = loopStart;
        }
    }

    public float LoopEnd
    {
        get => loopEnd;
        protected set
        {
            loopEnd = value;

            // Lowering loopEnd below loopStart pulls loopStart down to match, and with it
            // clipStart.
            if (loopEnd < loopStart)
                LoopStart = loopEnd;
        }
    }
}

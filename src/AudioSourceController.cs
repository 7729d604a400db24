/*
 * Wraps the required AudioSource so a clip plays either once, or as an intro followed by a
 * repeating section described by AudioClipData. Both Play overloads stop current playback, set up
 * the source and reset the loop tracking. Update then watches the playback time. It records when
 * LoopStart has been passed, and from then on jumps back to LoopStart whenever the time falls
 * before it or runs past a positive LoopEnd. Fade is a coroutine that the caller must start.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class AudioSourceController : MonoBehaviour
{
    protected AudioSource source;
    protected AudioClipData data;

    public bool IsPlaying {
        get { return source?.isPlaying ?? false; }
    }

    public float Volume {
        set 
        {
            if (source != null)
            { 
                source.volume = value;
            }
        }
        get { return source?.volume ?? 0; }
    }

    protected bool isInsideLoop = false;

    protected void Awake()
    {
        source = GetComponent<AudioSource>();
    }

    public void Play(AudioClip clip, float targetVolume)
    {
        // Clearing data makes Update and SkipIntro ignore this one-shot clip.
        data = null;
        if (source.isPlaying) source.Stop();
        if (clip != null)
        {
            source.clip = clip;
            source.time = 0;
            source.volume = targetVolume;
            source.loop = false;
            isInsideLoop = false;
            source.Play();
        }
        else
        {
            source.clip = null;
        }
    }

    public void Play(AudioClipData data, float targetVolume, bool skipIntro = false)
    {
        this.data = data;
        if (source.isPlaying) source.Stop();
        if (data != null)
        {
            source.clip = data.Clip;
            source.time = skipIntro ? data.LoopStart : data.ClipStart;
            source.volume = targetVolume;
            // With native looping on, reaching the clip end wraps the time to 0, and Update then
            // moves it on to LoopStart.
            source.loop = true;
            isInsideLoop = false;
            source.Play();
        }
        else
        {
            source.clip = null;
        }
    }

    public void SkipIntro()
    {
        if (!source.isPlaying || isInsideLoop || data == null) return;
        source.time = data.LoopStart;
    }

    public IEnumerator Fade(float targetVolume, float fadeTime)
    {
        float startVolume = source.volume;
        float currentTime = 0;
        // A fadeTime of zero or less skips the loop and sets the target volume at once.
        while (currentTime < fadeTime)
        {
            // Unscaled time keeps fades running while Time.timeScale is 0.
            currentTime += Time.unscaledDeltaTime;
            source.volume = Mathf.Lerp(startVolume, targetVolume, currentTime / fadeTime);
            yield return null;
        }
        source.volume = targetVolume;
    }

    protected void Update()
    {
        if (!source.isPlaying || data == null) return;
        if (!isInsideLoop && source.time >= data.LoopStart)
        {
            isInsideLoop = true;
        }
        // Example with LoopStart 4 s: after the clip wraps, the time reads about 0, so it is moved
        // to 4.
        if (isInsideLoop && source.time < data.LoopStart)
        {
            source.time = data.LoopStart;
        }
        // A LoopEnd of 0 or less means the loop runs to the end of the clip.
        if (isInsideLoop && data.LoopEnd > 0 && source.time > data.LoopEnd)
        {
            source.time = data.LoopStart;
        }
    }
}

// Stand-in for Unity's audio (UnityEngine: AudioClip, AudioSource): only what the game calls.
// No sound is made: a source keeps its clip and a play position that runs on unscaled time, like audio hardware.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>Seconds; a placeholder clip lasts 0.5 s unless its data gives "length".</summary>
        public float length { get; internal set; } = 0.5f;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        float vol = 1;
        [NonSerialized] bool playing;
        [NonSerialized] float position;

        public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
        public bool isPlaying => playing;
        /// <summary>The play position in seconds; set before Play() to start there, as the game's intro skip does.</summary>
        public float time { get => position; set => position = Mathf.Max(0, value); }

        /// <summary>Starts the clip (from the start if it was already playing); a disabled source does not play.</summary>
        public void Play()
        {
            if (playing) position = 0;
            playing = clip != null && isActiveAndEnabled && gameObject.IsLive;
        }
        public void Stop() { playing = false; position = 0; }

        internal override void EngineOnEnable() { if (playOnAwake && clip != null) Play(); }
        internal override void EngineOnDisable() => Stop();
        internal override void EngineUpdate()
        {
            if (!playing) return;
            if (clip == null) { Stop(); return; }
            position += Time.unscaledDeltaTime;
            float len = clip.length;
            if (position < len) return;
            if (loop && len > 0) position %= len;
            else Stop();
        }
    }
}

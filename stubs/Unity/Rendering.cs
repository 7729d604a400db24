// Stand-in for Unity's rendering state and URP post-processing (UnityEngine, UnityEngine.Rendering(.Universal)): only what the game calls.
// Material, Renderer, MeshRenderer, LineRenderer, TrailRenderer, ParticleSystem, Volume, DepthOfField, Vignette: nothing is drawn; each keeps its state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object { }

    public class Renderer : Component
    {
        Material mat;

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => mat; set => mat = value; }
        /// <summary>The game only sets it (Unity's getter would make the renderer's own copy).</summary>
        public Material material { set => mat = value; }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public float widthMultiplier = 1;
    }

    public class TrailRenderer : Renderer
    {
        public float widthMultiplier = 1;
        public void Clear() { }
    }

    /// <summary>Plays for main.duration plus the start lifetime (until its last particles die) on scaled time,
    /// or until stopped when it loops; plays on activation when playOnAwake (Unity's defaults: 5 s, looping).</summary>
    public sealed class ParticleSystem : Component
    {
        float duration = 5, startSpeedMultiplier = 5;
        MinMaxCurve startLifetime = 5;
        bool looping = true, playOnAwake = true;
        [NonSerialized] bool playing;
        [NonSerialized] float elapsed;

        public MainModule main => new MainModule(this);
        public bool isPlaying => playing;

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
                if (!ps.playing && ps.gameObject.IsLive && ps.gameObject.activeInHierarchy) { ps.playing = true; ps.elapsed = 0; }
        }
        public void Stop() { foreach (var ps in Systems(true)) ps.playing = false; }
        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        internal override void EngineOnEnable() { if (playOnAwake) Play(false); }
        internal override void EngineOnDisable() => playing = false;
        internal override void EngineUpdate()
        {
            if (!playing || looping) return;
            elapsed += Time.deltaTime;
            if (elapsed >= duration + startLifetime.constant) playing = false;
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get => ps.duration; set => ps.duration = value; }
            public MinMaxCurve startLifetime { get => ps.startLifetime; set => ps.startLifetime = value; }
            public float startSpeedMultiplier { get => ps.startSpeedMultiplier; set => ps.startSpeedMultiplier = value; }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }
}

namespace UnityEngine.Rendering
{
    public class Volume : Behaviour
    {
        /// <summary>The profile asset (a layout names it by path).</summary>
        public VolumeProfile sharedProfile;
        [NonSerialized] VolumeProfile instance;

        /// <summary>This volume's own copy of sharedProfile (copies of its components), made on first read, as Unity does.</summary>
        public VolumeProfile profile
        {
            get
            {
                if (instance != null) return instance;
                instance = ScriptableObject.CreateInstance<VolumeProfile>();
                if (sharedProfile == null) return instance;
                instance.name = sharedProfile.name;
                foreach (var c in sharedProfile.components) if (c != null) instance.components.Add(Object.Instantiate(c));
                return instance;
            }
        }
    }

    public sealed class VolumeProfile : ScriptableObject
    {
        /// <summary>The overrides (in data: asset paths of VolumeComponent assets).</summary>
        public List<VolumeComponent> components = new List<VolumeComponent>();

        /// <summary>The component of exactly type T, if the profile has one.</summary>
        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (var c in components)
                if (c != null && c.GetType() == typeof(T)) { component = (T)c; return true; }
            component = null;
            return false;
        }
    }

    public class VolumeComponent : ScriptableObject { }

    [Serializable]
    public class VolumeParameter<T>
    {
        protected T m_Value;
        protected VolumeParameter(T value) { m_Value = value; }
        public virtual T value { get => m_Value; set => m_Value = value; }
        /// <summary>Sets value between from and to at t (non-numeric types switch at t > 0).</summary>
        public virtual void Interp(T from, T to, float t) => m_Value = t > 0f ? to : from;
    }

    [Serializable]
    public class FloatParameter : VolumeParameter<float>
    {
        public FloatParameter(float value) : base(value) { }
        public override void Interp(float from, float to, float t) => m_Value = from + (to - from) * t;
    }

    [Serializable]
    public class MinFloatParameter : FloatParameter
    {
        public float min;
        public MinFloatParameter(float value, float min) : base(value) { this.min = min; }
        public override float value { get => m_Value; set => m_Value = Mathf.Max(value, min); }
    }

    [Serializable]
    public class ClampedFloatParameter : FloatParameter
    {
        public float min, max;
        public ClampedFloatParameter(float value, float min, float max) : base(value) { this.min = min; this.max = max; }
        public override float value { get => m_Value; set => m_Value = Mathf.Clamp(value, min, max); }
    }

    [Serializable]
    public class ColorParameter : VolumeParameter<Color>
    {
        public ColorParameter(Color value) : base(value) { }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed class DepthOfField : VolumeComponent
    {
        public MinFloatParameter focusDistance = new MinFloatParameter(10f, 0.1f);
        public ClampedFloatParameter aperture = new ClampedFloatParameter(5.6f, 1f, 32f);
        public ClampedFloatParameter focalLength = new ClampedFloatParameter(50f, 1f, 300f);
    }

    public sealed class Vignette : VolumeComponent
    {
        public ColorParameter color = new ColorParameter(Color.black);
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
    }
}

// Stand-in for Unity's engine parts "rendering, audio, particles and lights" (engine not available here), written for
// this project: plain components that keep their values; sounds and particle effects played are recorded for the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.white;
    }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_SharedMaterial;
        [NonSerialized] Material instance;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material sharedMaterial { get => instance ?? m_SharedMaterial; set { m_SharedMaterial = value; instance = null; } }

        // As in Unity, reading `material` gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (instance == null)
                {
                    instance = m_SharedMaterial != null ? new Material(m_SharedMaterial) : new Material();
                    instance.name = (m_SharedMaterial != null ? m_SharedMaterial.name : "Default-Material") + " (Instance)";
                }
                return instance;
            }
            set { m_SharedMaterial = value; instance = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    public sealed class AudioSource : Behaviour
    {
        static readonly List<AudioSource> playing = new List<AudioSource>();
        // Host: names of the objects whose sound was played, in order.
        public static readonly List<string> Played = new List<string>();
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Mute, m_Loop, m_PlayOnAwake = true;
        [NonSerialized] float elapsed;
        [NonSerialized] bool isOnPlay;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Math.Clamp(value, 0f, 1f); }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        [field: NonSerialized] public int PlayCount { get; private set; }

        // Playing lasts for the clip's length in real time (or until stopped); without a clip nothing is heard.
        public bool isPlaying => isOnPlay && m_Clip != null && (m_Loop || elapsed < m_Clip.length);

        public void Play()
        {
            PlayCount++;
            Played.Add(name);
            elapsed = 0f;
            isOnPlay = true;
            if (!playing.Contains(this)) playing.Add(this);
        }

        public void Stop() => isOnPlay = false;

        internal override void OnEngineEnabled() { if (m_PlayOnAwake && m_Clip != null) Play(); }
        internal override void OnEngineDisabled() => isOnPlay = false;

        internal static void Tick()
        {
            foreach (var a in playing.ToArray())
            {
                a.elapsed += Engine.FrameTime;
                if (a.destroyed || !a.isPlaying) playing.Remove(a);
            }
        }

        internal static void Reset() { playing.Clear(); Played.Clear(); }
    }

    public sealed class ParticleSystem : Component
    {
        const float Duration = 1f;
        static readonly List<ParticleSystem> playing = new List<ParticleSystem>();
        // Host: names of the objects whose effect was played, in order.
        public static readonly List<string> Played = new List<string>();
        [NonSerialized] float elapsed;
        [NonSerialized] bool isOnPlay;

        [field: NonSerialized] public int PlayCount { get; private set; }
        // An effect plays for one second of game time, or until stopped.
        public bool isPlaying => isOnPlay && elapsed < Duration;

        public void Play()
        {
            PlayCount++;
            Played.Add(name);
            elapsed = 0f;
            isOnPlay = true;
            if (!playing.Contains(this)) playing.Add(this);
        }

        public void Stop() => isOnPlay = false;

        internal static void Tick(float dt)
        {
            foreach (var p in playing.ToArray())
            {
                p.elapsed += dt;
                if (p.destroyed || !p.isPlaying) playing.Remove(p);
            }
        }

        internal static void Reset() { playing.Clear(); Played.Clear(); }
    }

    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

    public sealed class Light : Behaviour
    {
        [SerializeField] float m_Intensity = 1f;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] LightShadows m_Shadows;

        public float intensity { get => m_Intensity; set => m_Intensity = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public LightShadows shadows { get => m_Shadows; set => m_Shadows = value; }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static Color ambientLight { get; set; }
        public static bool fog { get; set; }

        internal static void Reset()
        {
            skybox = null;
            ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
            fog = false;
        }

        static RenderSettings() => Reset();
    }
}

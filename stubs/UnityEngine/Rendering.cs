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

    public sealed class AudioSource : Behaviour
    {
        // Host: names of the objects whose sound was played, in order.
        public static readonly List<string> Played = new List<string>();

        public void Play() => Played.Add(name);

        internal static void Reset() => Played.Clear();
    }

    public sealed class ParticleSystem : Component
    {
        // Host: names of the objects whose effect was played, in order.
        public static readonly List<string> Played = new List<string>();

        public void Play() => Played.Add(name);

        internal static void Reset() => Played.Clear();
    }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }

        internal static void Reset() => skybox = null;
    }
}

// Stand-in for Unity's engine part "animation" (UnityEngine.Animator; engine not available here), written for this project:
// states with clip lengths and an end-of-clip event given by the host (as Unity reads them from the animation assets),
// parameters, and bool/trigger parameters that start a state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [Serializable]
        class Clip { public string state; public float length; public string eventMethod; }

        [Serializable]
        class Transition { public string parameter; public string state; }

        static readonly List<Animator> all = new List<Animator>();
        [SerializeField] List<Clip> clips = new List<Clip>();
        [SerializeField] List<Transition> transitions = new List<Transition>();
        [SerializeField] bool m_ApplyRootMotion;
        [SerializeField] float m_Speed = 1f;
        [NonSerialized] readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        [NonSerialized] readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [NonSerialized] bool clipEnded;

        // The state last played, and the scaled time spent in it.
        [field: NonSerialized] public string CurrentState { get; private set; }
        [field: NonSerialized] public float StateTime { get; private set; }

        internal override void EngineAttached() => all.Add(this);
        internal static void Reset() => all.Clear();

        public bool applyRootMotion { get => m_ApplyRootMotion; set => m_ApplyRootMotion = value; }
        public float speed { get => m_Speed; set => m_Speed = value; }

        // Host: the clip of a state lasts `length` seconds; at its end `eventMethod` (if any) is sent to this object once.
        public void AddClip(string state, float length, string eventMethod)
        {
            clips.RemoveAll(c => c.state == state);
            clips.Add(new Clip { state = state, length = length, eventMethod = eventMethod });
        }

        // Host: setting this bool parameter to true, or this trigger, plays the state (the controller's transition).
        public void AddTransition(string parameter, string state) =>
            transitions.Add(new Transition { parameter = parameter, state = state });

        // A state already playing is not restarted, unless its clip has ended.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (stateName == CurrentState && !clipEnded && float.IsNegativeInfinity(normalizedTime)) return;
            var clip = clips.Find(c => c.state == stateName);
            CurrentState = stateName;
            StateTime = float.IsNegativeInfinity(normalizedTime) || clip == null ? 0f : normalizedTime * clip.length;
            clipEnded = false;
        }

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;

        public void SetBool(string name, bool value)
        {
            bool was = GetBool(name);
            bools[name] = value;
            if (value && !was) Fire(name);
        }

        public void SetTrigger(string name) => Fire(name);

        void Fire(string parameter)
        {
            var t = transitions.Find(x => x.parameter == parameter);
            if (t != null) Play(t.state, -1, 0f);
        }

        void Advance(float dt)
        {
            if (CurrentState == null || clipEnded) return;
            StateTime += dt * m_Speed;
            var clip = clips.Find(c => c.state == CurrentState);
            if (clip == null || StateTime < clip.length) return;
            clipEnded = true;
            if (!string.IsNullOrEmpty(clip.eventMethod)) gameObject.SendMessage(clip.eventMethod);
        }

        internal static void UpdateAll(float dt)
        {
            all.RemoveAll(a => a.destroyed);
            foreach (var a in all.ToArray())
                if (!a.destroyed && a.enabled && a.gameObject.activeInHierarchy) a.Advance(dt);
        }
    }
}

// Stand-in for Unity's engine part UnityEngine.Component, Behaviour, MonoBehaviour and ScriptableObject
// (engine not available here), written for this project: lifecycle state and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go?._transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public bool CompareTag(string t) => go.CompareTag(t);

        // Hooks for other engine stand-ins in this assembly (physics, animator...).
        internal virtual void EngineAttached() { }
        internal virtual void EngineDestroyed() { }

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public Component GetComponent(string type) => go.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => go.GetComponents(results);
        public Component[] GetComponents(Type type) => go.GetComponents(type);
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => go.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => go.GetComponentsInChildren(includeInactive, results);
        public void GetComponentsInChildren<T>(List<T> results) => go.GetComponentsInChildren(results);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => go.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => go.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);
        public void BroadcastMessage(string methodName, object value = null) => go.BroadcastMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        internal bool awoken, started, isOn;

        public bool enabled
        {
            get => _enabled;
            set { if (_enabled == value) return; _enabled = value; RefreshState(); }
        }
        public bool isActiveAndEnabled => isOn;

        // Brings the lifecycle in line with enabled && activeInHierarchy: Awake once, then OnEnable/OnDisable.
        internal void RefreshState()
        {
            if (destroyed || go == null || Engine.activationSuspended > 0) return;
            bool active = go.activeInHierarchy;
            var mb = this as MonoBehaviour;
            if (active && !awoken)
            {
                awoken = true;
                if (mb != null && mb.info.Awake != null) Messages.Call(this, mb.info.Awake);
                if (destroyed) return;
                active = go.activeInHierarchy;
            }
            bool on = active && _enabled && !dying;
            if (on == isOn) return;
            isOn = on;
            if (on)
            {
                if (mb != null)
                {
                    if (!started) Engine.pendingStart.Add(mb);
                    if (mb.info.OnEnable != null) Messages.Call(this, mb.info.OnEnable);
                }
                OnEngineEnabled();
            }
            else
            {
                if (mb != null)
                {
                    if (mb.info.OnDisable != null) Messages.Call(this, mb.info.OnDisable);
                    if (!go.activeInHierarchy || dying) mb.StopAllCoroutines();
                }
                OnEngineDisabled();
            }
        }
        internal virtual void OnEngineEnabled() { }
        internal virtual void OnEngineDisabled() { }
    }

    public class MonoBehaviour : Behaviour
    {
        Messages.Info _info;
        internal Messages.Info info => _info ??= Messages.For(GetType());
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (destroyed || !go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            Engine.coroutines.Add(c);
            c.Advance();
            return c;
        }
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = Messages.Find(GetType(), methodName, value);
            if (m == null) { Debug.LogError($"Coroutine '{methodName}' couldn't be started!"); return null; }
            var r = Messages.Call(this, m, m.GetParameters().Length == 0 ? null : new[] { value }) as IEnumerator;
            return r == null ? null : StartCoroutine(r);
        }
        public void StopCoroutine(Coroutine routine) => routine?.Stop();
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in coroutines.ToArray()) if (c.root == routine) c.Stop();
        }
        public void StopAllCoroutines()
        {
            if (coroutines.Count == 0) return;
            foreach (var c in coroutines.ToArray()) c.Stop();
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Cloner.InitSerializedDefaults(so);
            so.Awaken();
            return so;
        }
        internal void Awaken()
        {
            var i = Messages.For(GetType());
            if (i.Awake != null) Messages.Call(this, i.Awake);
            if (i.OnEnable != null) Messages.Call(this, i.OnEnable);
        }
    }
}

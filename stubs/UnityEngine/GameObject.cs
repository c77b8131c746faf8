// Stand-in for Unity's engine part UnityEngine.GameObject (engine not available here), written for this project:
// components, activation propagation (Awake/OnEnable/OnDisable), tags, layers, SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform _transform;
        bool _activeSelf = true;
        int _layer;
        string _tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            _transform = new Transform();
            Attach(_transform);
            Engine.AddRoot(_transform);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }
        // Used by Instantiate: the copy starts inactive so nothing awakes before its fields are copied.
        internal GameObject(string name, bool activeSelf, bool rect) : this(name)
        {
            _activeSelf = activeSelf;
            if (rect) ConvertToRect();
        }

        public Transform transform => _transform;
        public GameObject gameObject => this;
        /// <summary>
        /// No range check in this stub, unlike Unity, which reports an error for a layer outside 0
        /// to 31.
        /// </summary>
        public int layer { get => _layer; set => _layer = value; }
        /// <summary>
        /// Any string is stored here, and null or empty becomes Untagged; Unity rejects a tag that
        /// is not defined in the Tag Manager.
        /// </summary>
        public string tag { get => _tag; set => _tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        public bool CompareTag(string t) => _tag == t;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = _transform; t != null; t = t._parent)
                    if (!t.go._activeSelf) return false;
                return true;
            }
        }
        public bool isStatic { get; set; }
        /// <summary>
        /// Always the active scene in this stub, whereas Unity gives the scene that holds this
        /// object.
        /// </summary>
        public SceneManagement.Scene scene => SceneManagement.SceneManager.GetActiveScene();

        public void SetActive(bool value)
        {
            if (_activeSelf == value || destroyed) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy) UpdateActiveState();
        }

        // Re-evaluates the lifecycle state of every behaviour of this object and its children.
        internal void UpdateActiveState()
        {
            if (destroyed) return;
            foreach (var c in components.ToArray())
                if (c is Behaviour b) b.RefreshState();
            foreach (var child in _transform.children.ToArray())
                child.go.UpdateActiveState();
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            if (type == typeof(Transform)) return _transform;
            if (type == typeof(RectTransform)) return ConvertToRect();
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError($"AddComponent: {type} is not a concrete Component type");
                return null;
            }
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(type) != null)
            {
                Debug.LogError($"Can't add component '{type.Name}' to {name} because such a component is already added");
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && !rt.IsAbstract && GetComponent(rt) == null) AddComponent(rt);
            var c = (Component)Activator.CreateInstance(type, true);
            Cloner.InitSerializedDefaults(c);
            Attach(c);
            if (c is Behaviour b) b.RefreshState();
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
            c.EngineAttached();
        }

        internal RectTransform ConvertToRect()
        {
            if (_transform is RectTransform rt) return rt;
            var old = _transform;
            rt = new RectTransform();
            rt.go = this;
            rt.CopyPoseFrom(old);
            rt._parent = old._parent;
            rt.children.AddRange(old.children);
            foreach (var ch in rt.children) ch._parent = rt;
            var siblings = old._parent != null ? old._parent.children : Engine.RootList(old);
            int i = siblings.IndexOf(old);
            if (i >= 0) siblings[i] = rt;
            components[components.IndexOf(old)] = rt;
            _transform = rt;
            old.destroyed = true;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in components) if (c.GetType().Name == type) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            GetComponents(l);
            return l.ToArray();
        }
        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in components) if (c is T t) results.Add(t);
        }
        public Component[] GetComponents(Type type) => components.FindAll(type.IsInstanceOfType).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            return FindInChildren<T>(includeInactive);
        }
        T FindInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !_activeSelf) return default;
            foreach (var c in components) if (c is T t) return t;
            foreach (var ch in _transform.children)
            {
                var r = ch.go.FindInChildren<T>(includeInactive);
                if (r != null) return r;
            }
            return default;
        }
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            foreach (var c in GetComponentsInChildren<Component>(includeInactive)) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var l = new List<T>();
            if (includeInactive || activeInHierarchy) CollectInChildren(l, includeInactive);
            return l.ToArray();
        }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            if (includeInactive || activeInHierarchy) CollectInChildren(results, includeInactive);
        }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        void CollectInChildren<T>(List<T> l, bool includeInactive)
        {
            if (!includeInactive && !_activeSelf) return;
            foreach (var c in components) if (c is T t) l.Add(t);
            foreach (var ch in _transform.children) ch.go.CollectInChildren(l, includeInactive);
        }
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = _transform; t != null; t = t._parent)
            {
                if (!includeInactive && !t.go.activeInHierarchy) continue;
                foreach (var c in t.go.components) if (c is T r) return r;
            }
            return default;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            for (var t = _transform; t != null; t = t._parent)
            {
                if (!includeInactive && !t.go.activeInHierarchy) continue;
                foreach (var c in t.go.components) if (c is T r) l.Add(r);
            }
            return l.ToArray();
        }

        // ---- messages ----
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.DontRequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            foreach (var c in components.ToArray())
            {
                // Disabled behaviours are skipped here, while Unity also calls the message method
                // on disabled scripts.
                if (!(c is MonoBehaviour mb) || !mb.enabled || mb.destroyed) continue;
                var m = Messages.Find(mb.GetType(), methodName, value);
                if (m == null) continue;
                any = true;
                var ps = m.GetParameters();
                Messages.Call(mb, m, ps.Length == 0 ? null : new[] { value });
            }
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver on {name}");
        }
        public void BroadcastMessage(string methodName, object value = null)
        {
            SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
            foreach (var ch in _transform.children.ToArray()) ch.go.BroadcastMessage(methodName, value);
        }

        // ---- find ----
        public static GameObject Find(string name)
        {
            // Only an exact object name matches in this stub, whereas Unity also accepts a
            // hierarchy path such as Parent/Child.
            GameObject r = null;
            Engine.FindAll(typeof(Transform), false, o => { if (r == null && ((Transform)o).go.name == name) r = ((Transform)o).go; }, false);
            return r;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag)
        {
            var all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag nobody uses just gives an empty array here, whereas Unity throws for a tag
            // that is not defined in the Tag Manager.
            var l = new List<GameObject>();
            Engine.FindAll(typeof(Transform), false, o => { if (((Transform)o).go._tag == tag) l.Add(((Transform)o).go); }, false);
            return l.ToArray();
        }
    }

    // Reflection cache of the message methods Unity calls by name (any visibility, declared on the script's classes).
    internal static class Messages
    {
        internal sealed class Info
        {
            public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy;
        }
        static readonly Dictionary<Type, Info> infos = new Dictionary<Type, Info>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> byName = new Dictionary<(Type, string, Type), MethodInfo>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Info For(Type t)
        {
            if (infos.TryGetValue(t, out var i)) return i;
            i = new Info
            {
                Awake = Lookup(t, "Awake"), OnEnable = Lookup(t, "OnEnable"), Start = Lookup(t, "Start"),
                Update = Lookup(t, "Update"), FixedUpdate = Lookup(t, "FixedUpdate"), LateUpdate = Lookup(t, "LateUpdate"),
                OnDisable = Lookup(t, "OnDisable"), OnDestroy = Lookup(t, "OnDestroy"),
            };
            infos[t] = i;
            return i;
        }

        static MethodInfo Lookup(Type t, string name)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                foreach (var m in t.GetMethods(Flags))
                    if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition) return m;
            return null;
        }

        // A method named `name` taking no parameter or one parameter that accepts `arg`.
        internal static MethodInfo Find(Type t, string name, object arg)
        {
            var key = (t, name, arg?.GetType());
            if (byName.TryGetValue(key, out var found)) return found;
            MethodInfo zero = null;
            for (var bt = t; bt != null && bt != typeof(MonoBehaviour); bt = bt.BaseType)
            {
                foreach (var m in bt.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
                    { found = m; break; }
                    if (ps.Length == 0 && zero == null) zero = m;
                }
                if (found != null) break;
            }
            found ??= zero;
            byName[key] = found;
            return found;
        }

        internal static object Call(object target, MethodInfo m, object[] args = null)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target as Object); }
            catch (Exception e) { Debug.LogException(e, target as Object); }
            return null;
        }
    }
}

// Stand-in for Unity's engine part: Instantiate's object-tree copy (engine not available here), written for this
// project. New components are created, then serialized fields are copied; references into the copied tree are
// pointed at the copy, lists/arrays are new, [Serializable] plain classes are deep-copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> plainStruct = new Dictionary<Type, bool>();

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                var map = new Dictionary<Object, Object> { [so] = copy };
                CopyFields(so, copy, map, 0);
                copy.name = so.name + "(Clone)";
                copy.Awaken();
                return copy;
            }
            GameObject srcGo = original as GameObject ?? ((Component)original).go;
            var remap = new Dictionary<Object, Object>();
            var clone = CreateTree(srcGo, null, remap, true);
            clone.name = srcGo.name + "(Clone)";
            foreach (var pair in remap)
                if (pair.Key is Component sc && !(sc is Transform)) CopyComponent(sc, (Component)pair.Value, remap);

            // pose
            var src = srcGo._transform; var t = clone._transform;
            if (pos.HasValue)
            {
                t.SetParent(parent, false);
                t.position = pos.Value; t.rotation = rot.Value; t._localScale = src._localScale;
            }
            else if (parent != null && worldSpace)
            {
                t.SetParent(parent, false);
                t.position = src.position; t.rotation = src.rotation;
                var ps = parent.lossyScale; var ws = src.lossyScale;
                t._localScale = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
            }
            else if (parent != null) t.SetParent(parent, false);
            else { t._localPosition = src.position; t._localRotation = src.rotation; t._localScale = src.lossyScale; }

            clone.SetActive(srcGo.activeSelf);   // Awake/OnEnable of the copy now, parents first
            return original is GameObject ? clone : remap[original];
        }

        static GameObject CreateTree(GameObject src, Transform parent, Dictionary<Object, Object> remap, bool isRoot)
        {
            var g = new GameObject(src.name, isRoot ? false : src.activeSelf, src._transform is RectTransform);
            remap[src] = g;
            g.layer = src.layer; g.tag = src.tag; g.isStatic = src.isStatic;
            var t = g._transform;
            remap[src._transform] = t;
            if (parent != null) t.SetParent(parent, false);
            t.CopyPoseFrom(src._transform);
            if (src._transform is RectTransform sr && t is RectTransform tr)
            {
                tr.sizeDelta = sr.sizeDelta; tr.anchorMin = sr.anchorMin;
                tr.anchorMax = sr.anchorMax; tr.pivot = sr.pivot; tr.offsetMin = sr.offsetMin; tr.offsetMax = sr.offsetMax;
            }
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(nc);
                remap[c] = nc;
            }
            foreach (var ch in src._transform.children)
                if (!ch.destroyed) CreateTree(ch.go, t, remap, false);
            return g;
        }

        static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> remap)
        {
            if (src is Behaviour sb) ((Behaviour)dst)._enabled = sb._enabled;
            CopyFields(src, dst, remap, 0);
        }

        // Fields copied for a type: every field of the engine's own stand-in classes (except bookkeeping of
        // Object/Component/Behaviour/MonoBehaviour/Transform), and Unity's serialized fields of game classes.
        static FieldInfo[] FieldsOf(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                    || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform)) break;
                bool engine = t.Assembly == EngineAssembly;
                foreach (var f in t.GetFields(Declared))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine)
                    {
                        if (f.IsInitOnly) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                        if (!UnitySerializable(f.FieldType)) continue;
                    }
                    list.Add(f);
                }
            }
            fs = list.ToArray();
            fieldCache[type] = fs;
            return fs;
        }

        static bool UnitySerializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && UnitySerializableElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return UnitySerializableElement(t.GetGenericArguments()[0]);
            return UnitySerializableElement(t);
        }
        static bool UnitySerializableElement(Type t)
        {
            // decimal counts as serializable here, so Instantiate copies a script's decimal field.
            // Unity's serializer does not handle decimal, so a Unity clone keeps the field's
            // initial value.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.Assembly == EngineAssembly) return !typeof(Delegate).IsAssignableFrom(t);
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) return false;
            if (t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition || IsSystemType(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        // Unity's serializer never leaves a serialized string, array, List or [Serializable] class of a script null:
        // a new component or ScriptableObject gets "", empty collections and new instances.
        internal static void InitSerializedDefaults(object o, int depth = 0)
        {
            foreach (var f in FieldsOf(o.GetType()))
            {
                if (f.DeclaringType.Assembly == EngineAssembly || f.GetValue(o) != null) continue;
                var t = f.FieldType;
                object v = null;
                if (t == typeof(string)) v = "";
                else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
                else if (!t.IsValueType && !typeof(Object).IsAssignableFrom(t) && depth < 7 && UnitySerializableElement(t))
                {
                    v = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                        ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                    InitSerializedDefaults(v, depth + 1);
                }
                if (v != null) f.SetValue(o, v);
            }
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> remap, int depth)
        {
            foreach (var f in FieldsOf(src.GetType()))
                f.SetValue(dst, CloneValue(f.GetValue(src), remap, depth));
        }

        static object CloneValue(object v, Dictionary<Object, Object> remap, int depth)
        {
            if (v == null) return null;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is Object o) return remap.TryGetValue(o, out var m) ? m : o;
            if (v is Delegate) return null;
            if (depth > 10) return v;
            if (v is Array arr)
            {
                if (arr.Rank != 1) return arr.Clone();
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CloneValue(arr.GetValue(i), remap, depth + 1), i);
                return na;
            }
            if (t.IsGenericType)
            {
                var def = t.GetGenericTypeDefinition();
                if (def == typeof(List<>) || def == typeof(HashSet<>) || def == typeof(Queue<>) || def == typeof(Stack<>) || def == typeof(Dictionary<,>) || def == typeof(SortedDictionary<,>))
                    return CloneCollection(v, t, def, remap, depth);
            }
            if (t.IsValueType)
            {
                if (IsPlainStruct(t)) return v;
                object boxed = v;            // a boxed copy; fields set on it
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(boxed, CloneValue(f.GetValue(v), remap, depth + 1));
                return boxed;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !IsSystemType(t))
            {
                object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, copy, remap, depth + 1);
                return copy;
            }
            return v;   // shared reference (assets, non-serializable objects)
        }

        static object CloneCollection(object v, Type t, Type def, Dictionary<Object, Object> remap, int depth)
        {
            if (def == typeof(Dictionary<,>) || def == typeof(SortedDictionary<,>))
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)v)
                    nd[CloneValue(e.Key, remap, depth + 1)] = CloneValue(e.Value, remap, depth + 1);
                return nd;
            }
            var items = new List<object>();
            foreach (var x in (IEnumerable)v) items.Add(CloneValue(x, remap, depth + 1));
            if (def == typeof(Stack<>)) items.Reverse();
            var nc = Activator.CreateInstance(t);
            var add = t.GetMethod(def == typeof(Queue<>) ? "Enqueue" : def == typeof(Stack<>) ? "Push" : "Add", new[] { t.GetGenericArguments()[0] });
            var args = new object[1];
            foreach (var x in items) { args[0] = x; add.Invoke(nc, args); }
            return nc;
        }

        // .NET's own types (some are [Serializable] too) are never deep-copied field by field.
        static bool IsSystemType(Type t) => t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System");

        static bool IsPlainStruct(Type t)
        {
            if (plainStruct.TryGetValue(t, out var r)) return r;
            r = true;
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!(f.FieldType.IsPrimitive || f.FieldType.IsEnum || (f.FieldType.IsValueType && f.FieldType != t && IsPlainStruct(f.FieldType))))
                { r = false; break; }
            plainStruct[t] = r;
            return r;
        }
    }
}

// Stand-in for UnityEngine's Object and ScriptableObject (plain, headless): Unity's null rule,
// Instantiate (deep copy of a GameObject hierarchy with references re-pointed), deferred Destroy, FindObject(s)OfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string m_Name;
        [NonSerialized] readonly int m_Id = ++s_NextId;
        static int s_NextId;

        public virtual string name { get => m_Name; set => m_Name = value; }
        /// <summary>
        /// The type is shown by its short name, as in "Cube (GameObject)", where Unity writes the
        /// namespace-qualified name, as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => $"{name} ({GetType().Name})";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
        public override int GetHashCode() => m_Id;

        // ---- Destroy ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.QueueDestroy(obj, t); }

        // ---- Find ----
        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object
        {
            foreach (var o in Engine.all) if (o is T t && Engine.Findable(o, includeInactive)) return t;
            return null;
        }
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object
        {
            var list = new List<T>();
            foreach (var o in Engine.all) if (o is T t && Engine.Findable(o, includeInactive)) list.Add(t);
            return list.ToArray();
        }

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays);

        static Object Clone(Object original, Transform parent, bool worldStays)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject) Engine.Register(copy);
                return copy;
            }
            var gos = new List<GameObject>();
            Collect(srcRoot, gos);
            var pairs = new List<(Component src, Component dst)>();
            foreach (var g in gos)
            {
                var ng = new GameObject(g.name, false) { layer = g.layer, tag = g.tag };
                ng.m_ActiveSelf = g.m_ActiveSelf;
                map[g] = ng;
                foreach (var c in g.components)
                {
                    var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                    ng.Attach(nc);
                    map[c] = nc;
                    pairs.Add((c, nc));
                }
            }
            foreach (var g in gos)
            {
                var nt = (Transform)map[g.transform];
                foreach (var child in g.transform.children)
                {
                    var nc = (Transform)map[child];
                    nc.m_Parent = nt;
                    nt.children.Add(nc);
                }
            }
            foreach (var (src, dst) in pairs) CopyFields(src, dst, map, 0);
            var root = (GameObject)map[srcRoot];
            root.name = srcRoot.name + "(Clone)";
            Transform rt = root.transform, st = srcRoot.transform;
            if (parent == null || worldStays) { rt.m_LocalPosition = st.position; rt.m_LocalRotation = st.rotation; rt.m_LocalScale = st.lossyScale; }
            if (parent != null) rt.SetParentRaw(parent, worldStays);
            Engine.OnActivated(root);
            return (Object)map[original];
        }

        internal static void Collect(GameObject g, List<GameObject> list)
        {
            list.Add(g);
            foreach (var c in g.transform.children) Collect(c.gameObject, list);
        }

        // Fields that a copy carries over: in the stand-ins' own assembly every instance field not marked
        // [NonSerialized]; elsewhere Unity's rule (public, or [SerializeField]).
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new();
        static FieldInfo[] FieldsOf(Type type)
        {
            if (s_Fields.TryGetValue(type, out var arr)) return arr;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                bool stub = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!stub && !(f.IsPublic && !f.IsInitOnly) && !f.IsDefined(typeof(SerializeField))) continue;
                    if (Copyable(f.FieldType, stub)) list.Add(f);
                }
            }
            return s_Fields[type] = list.ToArray();
        }

        static bool Copyable(Type t, bool stub)
        {
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Copyable(t.GetElementType(), stub);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0], stub);
            if (t.IsValueType) return stub || t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false);
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (var f in FieldsOf(src.GetType())) f.SetValue(dst, MapValue(f.GetValue(src), map, depth));
        }

        static object MapValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(MapValue(a.GetValue(i), map, depth), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(MapValue(e, map, depth));
                return nl;
            }
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return v;
            if (depth > 10) return null;
            object copy;
            try { copy = Activator.CreateInstance(t, true); } catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(t); }
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Engine.Register(so);
            Engine.Send(so, "Awake");
            Engine.Send(so, "OnEnable");
            return so;
        }
    }
}

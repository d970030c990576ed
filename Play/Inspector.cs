// The start's stand-in for Unity's inspector and scene file: makes named objects, sets serialized
// fields by name (private ones too), and fills a component's still-empty UI fields with new child
// objects named after the field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

static class Inspector
{
    static readonly Assembly GameAsm = typeof(StateManager).Assembly;
    const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    // Scene objects a field of that type points at when the scene has just one (the player, the camera).
    public static readonly Dictionary<Type, Object> Known = new Dictionary<Type, Object>();

    // Objects named after a field, with the owner's name; clashing names get the owner prefixed.
    static readonly List<(GameObject go, string owner)> named = new List<(GameObject, string)>();

    public static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        if (!active) go.SetActive(false);
        return go;
    }

    public static T Go<T>(string name, Transform parent = null) where T : Component
        => Go(name, parent).AddComponent<T>();

    public static Text Label(string name, Transform parent, string text)
    {
        var t = Go<Text>(name, parent);
        t.text = text;
        return t;
    }

    // A button with an inspector-bound handler.
    public static Button Btn(string name, Transform parent, Action onClick = null)
    {
        var b = Go<Button>(name, parent);
        if (onClick != null) b.onClick.AddListener(() => onClick());
        return b;
    }

    static IEnumerable<FieldInfo> Fields(Type t)
    {
        for (; t != null && t != typeof(object); t = t.BaseType)
            foreach (var f in t.GetFields(Inst))
                yield return f;
    }

    static FieldInfo Field(object target, string name)
        => Fields(target.GetType()).FirstOrDefault(f => f.Name == name)
           ?? throw new MissingFieldException(target.GetType().Name, name);

    static bool Serialized(FieldInfo f)
        => !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized
           && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null);

    // Sets a field as the inspector would; arrays and lists are converted from any sequence.
    public static T Set<T>(T target, string name, object value)
    {
        var f = Field(target, name);
        f.SetValue(target, Convert(value, f.FieldType));
        return target;
    }

    public static T Set<T>(T target, params (string name, object value)[] values)
    {
        foreach (var (n, v) in values) Set(target, n, v);
        return target;
    }

    public static object Get(object target, string name) => Field(target, name).GetValue(target);

    static object Convert(object value, Type type)
    {
        if (value == null || type.IsInstanceOfType(value)) return value;
        if (value is IEnumerable seq && !(value is string))
        {
            var items = seq.Cast<object>().ToList();
            if (type.IsArray)
            {
                var a = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(Convert(items[i], type.GetElementType()), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(type);
                foreach (var i in items) l.Add(Convert(i, type.GetGenericArguments()[0]));
                return l;
            }
        }
        if (value is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
        if (value is Component c && type == typeof(GameObject)) return c.gameObject;
        if (value is Component c2 && typeof(Component).IsAssignableFrom(type)) return c2.GetComponent(type);
        return System.Convert.ChangeType(value, type);
    }

    static bool IsEmpty(object v) => v == null || (v is Object o && o == null);

    /// <summary>
    /// Fills every empty serialized field of c (declared in the game's scripts) whose type is an
    /// engine object: a Known scene object, else a new child named after the field (GameObject,
    /// Transform, any engine component, EffectButton...; Sprite and Material as blank assets).
    /// layout puts children under others: "Parent: child child; Parent2: child". A parent is a
    /// field of c or an existing (or new plain) object under c.
    /// </summary>
    public static T Fill<T>(T c, string layout = "") where T : Component
    {
        var parentOf = new Dictionary<string, string>();
        foreach (var group in layout.Split(';', StringSplitOptions.RemoveEmptyEntries))
        {
            var kv = group.Split(':');
            foreach (var child in kv[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
                parentOf[child] = kv[0].Trim();
        }
        var fields = Fields(c.GetType()).Where(f => f.DeclaringType.Assembly == GameAsm && Serialized(f)).ToList();
        var owner = c.GetType().Name;
        if (owner.EndsWith("UI") && owner.Length > 2) owner = owner.Substring(0, owner.Length - 2);

        Transform Where(string name)
        {
            if (!parentOf.TryGetValue(name, out var p)) return c.transform;
            var pf = fields.FirstOrDefault(f => f.Name == p);
            if (pf != null) { Make(pf); return AsTransform(pf.GetValue(c)); }
            var found = Find(c.transform, p);
            if (found != null) return found;
            var go = Go(p, Where(p));
            named.Add((go, owner));
            return go.transform;
        }

        void Make(FieldInfo f)
        {
            if (!IsEmpty(f.GetValue(c))) return;
            var t = f.FieldType;
            object v = null;
            if (Known.TryGetValue(t, out var k)) v = k;
            else if (t == typeof(Sprite)) v = new Sprite();
            else if (t == typeof(Material)) v = Mat(Color.white);
            else if (t == typeof(GameObject) || t == typeof(Transform) || (typeof(Component).IsAssignableFrom(t)
                     && !t.IsAbstract && (t.Assembly != GameAsm || typeof(Selectable).IsAssignableFrom(t))))
            {
                var go = Go(f.Name, Where(f.Name));
                named.Add((go, owner));
                if (t == typeof(GameObject)) v = go;
                else if (t == typeof(Transform)) v = go.transform;
                else
                {
                    var comp = go.GetComponent(t) ?? go.AddComponent(t);
                    if (t.Assembly == GameAsm) Fill(comp);
                    v = comp;
                }
            }
            if (v != null) f.SetValue(c, v);
        }

        foreach (var f in fields) Make(f);
        return c;
    }

    static Transform AsTransform(object o) => o is GameObject g ? g.transform : ((Component)o).transform;

    public static Transform Find(Transform root, string name)
    {
        if (root.name == name) return root;
        for (int i = 0; i < root.childCount; i++)
        {
            var r = Find(root.GetChild(i), name);
            if (r != null) return r;
        }
        return null;
    }

    public static Material Mat(Color color)
    {
        var m = new Material();
        m.color = color;
        return m;
    }

    // Marks an object made by hand as named after a field of owner, for the clash check.
    public static GameObject Named(GameObject go, string owner) { named.Add((go, owner)); return go; }

    /// <summary>Where two field-named objects share a name, each gets its owner prefixed.</summary>
    public static void PrefixClashes()
    {
        foreach (var g in named.GroupBy(n => n.go.name).Where(g => g.Select(n => n.owner).Distinct().Count() > 1).ToList())
            foreach (var (go, owner) in g)
                go.name = owner + "." + go.name;
        named.Clear();
    }
}

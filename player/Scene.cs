// Stands in for Unity's player loading the app's scenes: builds the objects and wires their fields as the scene files would.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

static partial class scene
{
    public static Uri server;

    // The scene's one object of each screen and manager class.
    public static readonly Dictionary<Type, MonoBehaviour> objects = new Dictionary<Type, MonoBehaviour>();

    static readonly Assembly app = typeof(rr_manager).Assembly;
    static GameObject prefabs;
    static bool focused;

    // Scene 0 is the splash; scene 1 holds every panel, every manager reached through a static instance, and what their fields reach.
    public static void Load(int index)
    {
        PlayerHost.DestroyScene();
        objects.Clear();
        PlayerHost.BeginScene();
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        if (index == 0)
        {
            Add(typeof(loading));
        }
        else
        {
            var types = new List<Type>();
            foreach (Type t in app.GetTypes())
            {
                if (t.IsAbstract || !t.IsSubclassOf(typeof(MonoBehaviour)) || Array.IndexOf(tools, t) >= 0 || t == typeof(loading)) continue;
                FieldInfo instance = t.GetField("instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (t.IsSubclassOf(typeof(panel)) || (instance != null && instance.FieldType == t)) types.Add(t);
            }
            // Managers first, so their Awake has set the instance before the screens wake.
            types.Sort((a, b) => (a.IsSubclassOf(typeof(panel)) ? 1 : 0) - (b.IsSubclassOf(typeof(panel)) ? 1 : 0));
            types.Remove(typeof(rr_manager));
            types.Insert(0, typeof(rr_manager));
            foreach (Type t in types) Create(t);
            foreach (Type t in types) Wire(objects[t], new List<Type> { t });
        }
        PlayerHost.ActivateScene();
        if (index == 1 && !focused)
        {
            focused = true;
            PlayerHost.ApplicationFocus(true);
        }
    }

    // A tool scene: one importer object, its file name fields set from the given files.
    public static void LoadTool(string name, string[] files)
    {
        PlayerHost.BeginScene();
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        Type t = app.GetType(name);
        if (t == null || Array.IndexOf(tools, t) < 0) throw new ArgumentException("not a tool scene: " + name);
        foreach (Type with in ToolScene(t)) Add(with);
        foreach (FieldInfo f in t.GetFields())
        {
            if (f.FieldType == typeof(string[])) f.SetValue(objects[t], files);
            else if (f.FieldType == typeof(string) && f.Name.EndsWith("file") && files.Length > 0) f.SetValue(objects[t], files[0]);
        }
        // imprtblog.cs:19 reads the list's entry 9, so the given files start there; :33 reads seven fields of a row.
        imprtblog blog = objects[t] as imprtblog;
        if (blog != null) { blog._blogFile = new string[9 + files.Length]; Array.Fill(blog._blogFile, ""); files.CopyTo(blog._blogFile, 9); blog.columns = 7; }
        // The catalogue filled is the app's: a data folder without one gets it from the app's StreamingAssets, not the tool's (--streaming).
        string given = PlayerHost.StreamingAssetsPath;
        PlayerHost.StreamingAssetsPath = System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        ((rrm_guestlocal)objects[typeof(rrm_guestlocal)]).GetUnits();
        PlayerHost.StreamingAssetsPath = given;
        PlayerHost.ActivateScene();
    }

    static void Add(Type t)
    {
        Create(t);
        Wire(objects[t], new List<Type> { t });
    }

    static void Create(Type t)
    {
        string name;
        if (!names.TryGetValue(t, out name)) name = t.Name;
        objects[t] = (MonoBehaviour)new GameObject(name).AddComponent(t);
    }

    // Unity's serializer: public or [SerializeField] instance fields, not [NonSerialized] or read-only.
    public static IEnumerable<FieldInfo> Fields(Type t)
    {
        for (; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                if (f.IsPublic || f.IsDefined(typeof(SerializeField))) yield return f;
            }
        }
    }

    // Fills what the scene would: screens and managers by reference, a fresh object for any other component, "" and empty arrays and lists; then the facts.
    static void Wire(object o, List<Type> path)
    {
        Component owner = o as Component;
        foreach (FieldInfo f in Fields(o.GetType()))
        {
            Type t = f.FieldType;
            object v = f.GetValue(o);
            if (t.Assembly == app && t.IsDefined(typeof(SerializableAttribute), false) && !path.Contains(t) && (v != null || t.GetConstructor(Type.EmptyTypes) != null))
            {
                v = v ?? Activator.CreateInstance(t);
                Wire(v, new List<Type>(path) { t });
                f.SetValue(o, v);
            }
            if (v != null && !(v is UnityEngine.Object && !(UnityEngine.Object)v)) continue;
            if (t == typeof(string)) f.SetValue(o, "");
            else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
            else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
            else if (typeof(UnityEngine.Object).IsAssignableFrom(t)) f.SetValue(o, Reach(t, f.Name, owner, path));
        }
        foreach (Type t in Bases(o.GetType()))
        {
            Action<object> set;
            if (facts.TryGetValue(t, out set)) set(o);
        }
    }

    static IEnumerable<Type> Bases(Type t)
    {
        var list = new List<Type>();
        for (; t != null && t != typeof(object); t = t.BaseType) list.Insert(0, t);
        return list;
    }

    // What a field of an engine type points at: the scene's object of a screen or manager class, else a fresh child object (null for an unknown or looping type).
    static object Reach(Type t, string name, Component owner, List<Type> path)
    {
        if (objects.ContainsKey(t)) return objects[t];
        if (t == typeof(Texture2D) || t == typeof(Texture)) return new Texture2D(8, 8, TextureFormat.RGBA32, false);
        if (t == typeof(Sprite)) return new Sprite();
        if (t == typeof(GameObject)) return Child(name, owner).gameObject;
        if (typeof(Transform).IsAssignableFrom(t)) return Child(name, owner);
        if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || path.Contains(t)) return null;
        Transform parent = owner == null ? null : owner.transform;
        if (name.ToLower().Contains("prefab") || name.ToLower().Contains("pfb")) parent = prefabs.transform;
        return Fresh(t, name, parent, path);
    }

    static Transform Child(string name, Component owner)
    {
        GameObject go = new GameObject(name);
        if (owner != null) go.transform.SetParent(owner.transform, false);
        return go.transform;
    }

    // A new object with one component of type t under parent; a dropdown gets its caption label, a class of the app its own fields.
    public static Component Fresh(Type t, string name, Transform parent, List<Type> path)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        Component c = go.AddComponent(t);
        Dropdown dd = c as Dropdown;
        if (dd != null) dd.captionText = Child("Label", dd).gameObject.AddComponent<Text>();
        if (t.Assembly == app || c is EasySQLiteManager) Wire(c, new List<Type>(path) { t });
        return c;
    }

    // n fresh objects of T under owner, for an array the scene fills.
    static T[] Many<T>(Component owner, string name, int n) where T : Component
    {
        T[] a = new T[n];
        for (int i = 0; i < n; i++) a[i] = (T)Fresh(typeof(T), name + i, owner.transform, new List<Type> { owner.GetType() });
        return a;
    }

    // A server address keeps its path and takes the scheme, host and port given with --server.
    static string Server(string url)
    {
        if (server == null) return url;
        UriBuilder b = new UriBuilder(url) { Scheme = server.Scheme, Host = server.Host, Port = server.Port };
        return b.Uri.ToString();
    }

    static List<Dropdown.OptionData> Options(params string[] texts)
    {
        return new List<string>(texts).ConvertAll(s => new Dropdown.OptionData(s));
    }
}

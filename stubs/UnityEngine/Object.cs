// Stands in for UnityEngine.Object: fake null after Destroy, Destroy/DestroyImmediate, Instantiate (deep clone with remapped references), the live-object registry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        // Every live GameObject and Component, in creation order (the player enumerates it through PlayerHost).
        internal static readonly List<Object> live = new List<Object>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal bool destroyed;
        internal bool keepOnLoad;

        public virtual string name { get; set; }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            if (other == null) return destroyed;
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // Like Unity, Destroy takes effect at the end of the current frame.
        public static void Destroy(Object obj)
        {
            if (IsNull(obj) || pendingDestroy.Contains(obj)) return;
            pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            obj.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            destroyed = true;
            live.Remove(this);
        }

        internal static void FlushDestroyed()
        {
            while (pendingDestroy.Count > 0)
            {
                Object o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                if (!IsNull(o)) o.DestroyNow();
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (target is Component) go = ((Component)target).gameObject;
            // A child object marks its whole root here; Unity applies this only to root objects
            // and components on them, and warns otherwise.
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
            else if (target != null) target.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            // Only GameObjects and Components get a source tree here; Unity can also clone other
            // objects such as ScriptableObject assets.
            GameObject src = original as GameObject;
            if (original is Component) src = ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(src, map);
            clone.name = src.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            }
            Lifecycle.Created(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name);
            go.activeSelfValue = src.activeSelfValue;
            src.transform.CopyTo(go.transform);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = go.AttachNew(c.GetType());
                if (c is Behaviour) ((Behaviour)copy).enabledValue = ((Behaviour)c).enabledValue;
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CloneTree(child.gameObject, map);
                cc.transform.parentValue = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        // Unity's serializer: public and [SerializeField] fields, not [NonSerialized]; runtime listeners on events are not copied.
        internal static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    // Event fields are skipped whole, so listeners set in the inspector are not
                    // copied either, while Unity keeps those persistent listeners.
                    if (typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    yield return f;
                }
            }
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                if (Serializable(f.FieldType)) f.SetValue(to, CopyValue(f.GetValue(from), map));
            }
        }

        // What Unity's serializer keeps: simple values, engine object references, [Serializable] classes and structs, arrays and List<T> of these.
        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
            return Element(t);
        }

        static bool Element(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType
                && (t.IsValueType || t.GetConstructor(Type.EmptyTypes) != null);
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            // A null field stays null here; Unity's serializer has no null for fields of
            // [Serializable] classes and gives the copy a new default instance.
            if (value == null || value is string || value.GetType().IsValueType) return value;
            Object engineObject = value as Object;
            if (engineObject != null)
            {
                Object mapped;
                return map.TryGetValue(engineObject, out mapped) ? mapped : value;
            }
            Type vt = value.GetType();
            if (vt.IsArray)
            {
                Array a = (Array)value;
                Array na = Array.CreateInstance(vt.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            IList list = value as IList;
            if (list != null)
            {
                IList nl = (IList)Activator.CreateInstance(vt);
                foreach (object e in list) nl.Add(CopyValue(e, map));
                return nl;
            }
            object n = Activator.CreateInstance(vt);
            CopyFields(value, n, map);
            return n;
        }
    }
}

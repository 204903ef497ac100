// Stands in for Unity's MonoBehaviour, its messages (Awake, OnEnable, Start, Update...) and the coroutine scheduler (null, WaitForEndOfFrame, WWW, nested IEnumerator or Coroutine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enableCalled, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Lifecycle.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Lifecycle.Find(GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Lifecycle.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Lifecycle.StopCoroutines(c => c.owner == this && c.methodName == methodName);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal int waitFrame;
        internal bool done;
    }

    // The engine's loop: messages by reflection (private too), the deferred Awake while a scene is built, Start before the next Update, coroutines.
    internal static class Lifecycle
    {
        internal static bool building;
        internal static readonly List<MonoBehaviour> startPending = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal static MethodInfo Find(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!methods.TryGetValue(type, out byName)) methods[type] = byName = new Dictionary<string, MethodInfo>();
            MethodInfo found;
            if (byName.TryGetValue(name, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name) { found = m; break; }
                }
            }
            return byName[name] = found;
        }

        internal static object Send(MonoBehaviour b, string name, params object[] args)
        {
            MethodInfo m = Find(b.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
                return null;
            }
        }

        internal static void LogException(Exception e)
        {
            Console.WriteLine(e.GetType().FullName + ": " + e.Message);
            Console.Error.WriteLine(e);
        }

        static IEnumerable<MonoBehaviour> Behaviours(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed) yield return (MonoBehaviour)c;
            }
        }

        internal static void Created(GameObject root)
        {
            if (!building && root.activeInHierarchy) WakeTree(root);
        }

        internal static void Added(Component c)
        {
            if (!building && c is MonoBehaviour && c.gameObject.activeInHierarchy) Wake((MonoBehaviour)c);
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (building || go.destroyed || go.activeInHierarchy == was) return;
            if (was) SleepTree(go, true); else WakeTree(go);
        }

        internal static void WakeObject(GameObject go)
        {
            foreach (MonoBehaviour b in Behaviours(go))
            {
                if (!go.activeInHierarchy) return;
                Wake(b);
            }
        }

        static void WakeTree(GameObject go)
        {
            WakeObject(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeInHierarchy) WakeTree(child.gameObject);
            }
        }

        static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            Enabling(b);
        }

        internal static void Enabling(Behaviour behaviour)
        {
            MonoBehaviour b = behaviour as MonoBehaviour;
            if (building || b == null || b.destroyed || !b.isActiveAndEnabled) return;
            if (!b.awoken)
            {
                Wake(b);
                return;
            }
            if (!b.enableCalled)
            {
                b.enableCalled = true;
                Send(b, "OnEnable");
            }
            if (!b.started && !startPending.Contains(b)) startPending.Add(b);
        }

        internal static void Disabling(Behaviour behaviour)
        {
            MonoBehaviour b = behaviour as MonoBehaviour;
            if (b == null || !b.enableCalled) return;
            b.enableCalled = false;
            Send(b, "OnDisable");
        }

        static void SleepTree(GameObject go, bool root)
        {
            if (!root && !go.activeSelfValue) return;
            foreach (MonoBehaviour b in Behaviours(go))
            {
                StopCoroutines(c => c.owner == b);
                Disabling(b);
            }
            foreach (Transform child in go.transform.children.ToArray()) SleepTree(child.gameObject, false);
        }

        internal static void Destroying(GameObject go)
        {
            if (go.activeInHierarchy) SleepTree(go, true);
        }

        internal static void Released(Component c)
        {
            StopCoroutines(r => r.owner == c);
            startPending.Remove(c as MonoBehaviour);
        }

        internal static void RunStarts()
        {
            MonoBehaviour[] now = startPending.ToArray();
            startPending.Clear();
            foreach (MonoBehaviour b in now)
            {
                if (b.destroyed || b.started || !b.isActiveAndEnabled) continue;
                b.started = true;
                IEnumerator routine = Send(b, "Start") as IEnumerator;
                if (routine != null) StartCoroutine(b, routine, null);
            }
        }

        internal static void RunUpdates()
        {
            foreach (Object o in Object.live.ToArray())
            {
                MonoBehaviour b = o as MonoBehaviour;
                if (b == null || b.destroyed || !b.started || !b.isActiveAndEnabled) continue;
                if (Find(b.GetType(), "Update") != null) Send(b, "Update");
            }
        }

        internal static void SendToAll(string message, object arg)
        {
            foreach (Object o in Object.live.ToArray())
            {
                MonoBehaviour b = o as MonoBehaviour;
                if (b != null && !b.destroyed && b.isActiveAndEnabled && Find(b.GetType(), message) != null) Send(b, message, arg);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, methodName = methodName };
            c.stack.Push(routine);
            running.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(Predicate<Coroutine> which)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (which(c)) Finish(c);
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e);
                    Finish(c);
                    return;
                }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) Finish(c);
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    c.stack.Push((IEnumerator)y);
                    continue;
                }
                c.waitFor = y;
                c.waitFrame = Time.frameCount;
                return;
            }
        }

        static bool Ready(Coroutine c)
        {
            object y = c.waitFor;
            if (y is WaitForEndOfFrame) return true;
            if (y is Coroutine) return ((Coroutine)y).done;
            if (y is WWW) return ((WWW)y).isDone;
            return Time.frameCount > c.waitFrame;
        }

        // One pass over the running coroutines: the ones waiting for the end of the frame, or all others.
        internal static void Tick(bool endOfFrame)
        {
            foreach (Coroutine c in running.ToArray())
            {
                if (c.done || (c.waitFor is WaitForEndOfFrame) != endOfFrame) continue;
                if (Ready(c)) Advance(c);
            }
        }
    }
}

// Stands in for Unity's player loop as the player program (player/) drives it: scene building and activation, frames, focus, scene loads, live objects.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class PlayerHost
    {
        internal static int? pendingScene;

        // Called at the end of the frame in which SceneManager.LoadScene(index) was called.
        public static Action<int> LoadScene;

        public static string PersistentDataPath
        {
            get { return Application.persistentPath; }
            set { Application.persistentPath = value; PlayerPrefs.Reload(); }
        }

        public static string StreamingAssetsPath
        {
            get { return Application.streamingPath; }
            set { Application.streamingPath = value; }
        }

        // null means persistentDataPath/playerprefs.json.
        public static string PlayerPrefsPath
        {
            get { return PlayerPrefs.path ?? Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
            set { PlayerPrefs.path = value; PlayerPrefs.Reload(); }
        }

        public static int FrameCount { get { return Time.frameCount; } }

        // While a scene is built, objects and components are created without Awake/OnEnable/Start.
        public static void BeginScene()
        {
            Lifecycle.building = true;
        }

        // Awake and OnEnable for every active object not yet awake (in creation order), then Start.
        public static void ActivateScene()
        {
            Lifecycle.building = false;
            foreach (Object o in Object.live.ToArray())
            {
                GameObject go = o as GameObject;
                if (go != null && !go.destroyed && go.activeInHierarchy) Lifecycle.WakeObject(go);
            }
            Lifecycle.RunStarts();
        }

        // One frame: finishing the requests in flight, pending Starts, Update, coroutines, end-of-frame coroutines, Destroy, then a requested scene load.
        public static void RunFrame()
        {
            WWW.WaitAll();
            Time.frameCount++;
            Lifecycle.RunStarts();
            Lifecycle.RunUpdates();
            Lifecycle.Tick(false);
            Lifecycle.Tick(true);
            Object.FlushDestroyed();
            if (pendingScene.HasValue)
            {
                int scene = pendingScene.Value;
                pendingScene = null;
                if (LoadScene != null) LoadScene(scene);
            }
        }

        // True while a coroutine runs (a polling one keeps it true: cap the frames), a WWW is in flight, or a Start, Destroy or scene load is pending.
        public static bool Busy
        {
            get
            {
                return Lifecycle.running.Count > 0 || Lifecycle.startPending.Count > 0 || WWW.inFlight > 0
                    || Object.pendingDestroy.Count > 0 || pendingScene.HasValue;
            }
        }

        // What Unity does when the app ends: PlayerPrefs are written.
        public static void Quit()
        {
            PlayerPrefs.Save();
        }

        // OnApplicationFocus(hasFocus) to every active, enabled behaviour.
        public static void ApplicationFocus(bool hasFocus)
        {
            Lifecycle.SendToAll("OnApplicationFocus", hasFocus);
        }

        // OnApplicationPause(pause) to every active, enabled behaviour.
        public static void ApplicationPause(bool pause)
        {
            Lifecycle.SendToAll("OnApplicationPause", pause);
        }

        // Destroys every root object except those kept by DontDestroyOnLoad.
        public static void DestroyScene()
        {
            Object.FlushDestroyed();
            foreach (Object o in Object.live.ToArray())
            {
                GameObject go = o as GameObject;
                if (go != null && !go.destroyed && go.transform.parentValue == null && !go.keepOnLoad) go.DestroyNow();
            }
        }

        // Live GameObjects or components of a type (subclasses too), active or not, in creation order.
        public static List<Object> Live(Type type)
        {
            var list = new List<Object>();
            foreach (Object o in Object.live)
            {
                if (!o.destroyed && type.IsInstanceOfType(o)) list.Add(o);
            }
            return list;
        }

        public static List<T> Live<T>() where T : Object
        {
            return Live(typeof(T)).ConvertAll(o => (T)o);
        }
    }
}

// Stand-in-only entries of the UnityEngine stand-in (not a Unity API, not Unity's code): a host or a test runs frames,
// seeds Random, presses keys and builds scenes through this class.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Runs the engine's frames and holds the live objects; nothing waits for real time.</summary>
    public static class StandIn
    {
        private static readonly List<GameObject> objects = new List<GameObject>();

        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();

        private static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();

        private static readonly List<Object> destroyQueue = new List<Object>();

        private static double fixedClock;

        internal static long frame;

        internal static bool inEndOfFrame;

        /// <summary>Raised once per frame after Update and the coroutines: (scaled delta, unscaled delta).</summary>
        public static event Action<float, float> Ticked;

        /// <summary>Builds the named scene; SceneManager.LoadScene calls it at the start of the next frame.</summary>
        public static Action<string, LoadSceneMode> SceneBuilder;

        /// <summary>When true, an exception thrown by a script message or coroutine leaves Step instead of being logged.</summary>
        public static bool ThrowExceptions;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        public static Vector3 mousePosition
        {
            get { return Input.mouse; }
            set { Input.mouse = value; }
        }

        public static void Seed(int seed)
        {
            Random.Seed(seed);
        }

        /// <summary>Presses the key for the next frame (GetKeyDown) and releases it in the frame after (GetKeyUp).</summary>
        public static void PressKey(KeyCode key)
        {
            Input.Press(key, true);
        }

        /// <summary>Holds the key down from the next frame until ReleaseKey.</summary>
        public static void HoldKey(KeyCode key)
        {
            Input.Press(key, false);
        }

        public static void ReleaseKey(KeyCode key)
        {
            Input.Release(key);
        }

        /// <summary>Clicks a mouse button (0 left, 1 right, 2 middle) in the next frame.</summary>
        public static void ClickMouse(int button)
        {
            Input.Press(KeyCode.Mouse0 + button, true);
        }

        /// <summary>A GameObject outside every scene, like a prefab asset: inactive in the hierarchy, so its
        /// scripts get no messages; Instantiate makes live copies of it.</summary>
        public static GameObject NewPrefab(string name, params Type[] components)
        {
            GameObject go = new GameObject(name, Array.IndexOf(components, typeof(RectTransform)) >= 0);
            go.isPrefab = true;
            foreach (Type type in components)
            {
                if (type != typeof(Transform) && type != typeof(RectTransform))
                {
                    go.AddComponent(type);
                }
            }
            return go;
        }

        /// <summary>Starts loading a scene as the engine reads a scene file: a root object with its components, asleep
        /// (no Awake) until WakeScene. The host sets the fields it knows on its components.</summary>
        public static GameObject SceneObject(string name, params Type[] components)
        {
            return SceneFiller.NewSceneObject(name, components);
        }

        /// <summary>An asset (ScriptableObject) the loading scene holds: the one a field of its type gets.</summary>
        public static void SceneAsset(ScriptableObject asset)
        {
            SceneFiller.AddAsset(asset);
        }

        /// <summary>An asset that a data file links to: filled with the scene's assets (its own unset links stay empty),
        /// but not the asset that a field of its type gets.</summary>
        public static void DataAsset(ScriptableObject asset)
        {
            SceneFiller.AddDataAsset(asset);
        }

        /// <summary>A blank object that gets the components the code asks it for, as the scene filler's are: a child of
        /// the parent (a part of a scene object or prefab), or with no parent a prefab.</summary>
        public static GameObject Part(GameObject parent, string name)
        {
            return SceneFiller.Part(parent, name);
        }

        /// <summary>A field of the object that its data sets to None: the scene filler leaves it empty.</summary>
        public static void KeepNone(object target, string field)
        {
            SceneFiller.KeepNone(target, field);
        }

        /// <summary>Fills the serialized fields that a prefab's components leave unset, as a prefab file would hold them.</summary>
        public static void FillPrefab(GameObject prefab)
        {
            SceneFiller.FillPrefab(prefab);
        }

        /// <summary>Ends loading: fills every serialized field left unset with a blank placeholder (see SceneFiller),
        /// then wakes the scene's objects in creation order.</summary>
        public static void WakeScene()
        {
            SceneFiller.WakeScene();
        }

        public static void Frames(int n, float deltaTime)
        {
            for (int i = 0; i < n; i++)
            {
                Step(deltaTime);
            }
        }

        /// <summary>Runs one frame: scene loads, Start, FixedUpdate, Update, coroutines, Ticked, LateUpdate, destroys, end-of-frame coroutines.</summary>
        public static void Step(float deltaTime)
        {
            frame++;
            Input.BeginFrame();
            float scaled = deltaTime * Time.timeScale;
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = scaled;
            Time.scaledTotal += scaled;
            Time.unscaledTotal += deltaTime;

            SceneManager.LoadPending();
            RunStarts();

            fixedClock += scaled;
            int fixedSteps = 0;
            while (fixedClock >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f && fixedSteps < 10)
            {
                fixedClock -= Time.fixedDeltaTime;
                fixedSteps++;
                Time.deltaTime = Time.fixedDeltaTime;
                SendToAll("FixedUpdate");
                Time.deltaTime = scaled;
            }
            if (fixedSteps == 10)
            {
                fixedClock = 0d;
            }
            SendToAll("Update");
            Scheduler.Resume(false);
            Action<float, float> ticked = Ticked;
            if (ticked != null)
            {
                ticked(scaled, deltaTime);
            }
            SendToAll("LateUpdate");
            RunDestroys();
            inEndOfFrame = true;
            try
            {
                Scheduler.Resume(true);
            }
            finally
            {
                inEndOfFrame = false;
            }
            RunDestroys();
        }

        /// <summary>Destroys every live object at once, stops every coroutine and resets time, input and scenes.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.isDestroyed && go.transform.parent == null)
                {
                    go.DestroyNow();
                }
            }
            objects.Clear();
            behaviours.Clear();
            startQueue.Clear();
            destroyQueue.Clear();
            Scheduler.Clear();
            DG.Tweening.DOTween.Clear();
            Time.Reset();
            Input.Clear();
            SceneManager.Clear();
            SceneFiller.Clear();
            fixedClock = 0d;
            frame = 0;
            QuitRequested = false;
        }

        /// <summary>Destroys every live object in the scenes, leaving the prefabs made by NewPrefab.</summary>
        internal static void DestroySceneObjects()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.isDestroyed && go.transform.parent == null && !go.isPrefab)
                {
                    go.DestroyNow();
                }
            }
        }

        internal static void Fail(Exception e)
        {
            if (ThrowExceptions)
            {
                throw new Exception("A script failed inside the engine stand-in", e);
            }
            Debug.LogException(e);
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void Unregister(GameObject go)
        {
            objects.Remove(go);
        }

        /// <summary>The live objects of the scenes in hierarchy order: each root in creation order, its children depth first.</summary>
        public static List<GameObject> SceneObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in objects)
            {
                if (!go.isDestroyed && go.transform.parent == null && !go.isPrefab)
                {
                    AddWithChildren(go, list);
                }
            }
            return list;
        }

        private static void AddWithChildren(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform child in go.transform.children)
            {
                AddWithChildren(child.gameObject, list);
            }
        }

        /// <summary>The live GameObjects in creation order.</summary>
        internal static GameObject[] LiveObjects()
        {
            return objects.ToArray();
        }

        internal static void Track(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                behaviours.Add(mb);
            }
        }

        internal static void Untrack(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                behaviours.Remove(mb);
                startQueue.Remove(mb);
            }
        }

        internal static void QueueStart(MonoBehaviour mb)
        {
            if (!mb.started && !mb.startQueued)
            {
                mb.startQueued = true;
                startQueue.Add(mb);
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            destroyQueue.Add(obj);
        }


        private static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                MonoBehaviour[] batch = startQueue.ToArray();
                startQueue.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.startQueued = false;
                    if (mb.started || mb.isDestroyed)
                    {
                        continue;
                    }
                    if (!mb.isActiveAndEnabled)
                    {
                        continue;
                    }
                    mb.started = true;
                    Lifecycle.Send(mb, "Start");
                }
            }
        }

        private static void SendToAll(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && !mb.isDestroyed && mb.isActiveAndEnabled && Lifecycle.Has(mb, message))
                {
                    Lifecycle.Send(mb, message);
                }
            }
        }

        private static void RunDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object obj in batch)
                {
                    obj.isDestroyPending = false;
                    if (!obj.isDestroyed)
                    {
                        obj.DestroyNow();
                    }
                }
            }
        }
    }
}

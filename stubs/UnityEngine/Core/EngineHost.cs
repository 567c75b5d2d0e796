// Stand-in for UnityEngine (plain stand-in of the engine): EngineHost, the host's handle on the
// engine (not a Unity type). It keeps the scene, runs frames and holds the registered assets.
//
// Scene and assets:
// - Every `new GameObject(...)` is a scene object. A scene object that is active in the hierarchy
//   is "live": its MonoBehaviours get Awake/OnEnable (AddComponent, SetActive, parenting), Start
//   before their first Update, the frame messages, coroutines; Find/FindObjectOfType see it.
// - A prefab is an asset: RegisterPrefab(path, gameObject) takes the object's whole hierarchy out of
//   the scene (never found, never ticked, never sent messages) and sets its root active, as a prefab
//   asset on disk is. Components added to an asset, and objects parented into it, stay assets, so
//   the simplest way is: new GameObject(name), RegisterPrefab, then AddComponent / SetParent
//   children (no Awake runs on the asset itself). A hierarchy built first should be built inactive
//   for the same reason. Call SetActive(false) after registering for a prefab whose copies start
//   inactive. Resources.Load(path) returns the asset; Object.Instantiate makes the live scene copy
//   (Awake/OnEnable run on it when it is active, Start on the next frame).
// - Text assets are files under ResourcesRoot (see Resources). Scenes are builders registered with
//   RegisterScene; SceneManager.LoadScene destroys the objects not kept by DontDestroyOnLoad and
//   runs the builder (see SceneManager).
//
// Frame(dt): Time advances; Start for behaviours enabled since the last frame; FixedUpdate for each
// elapsed fixed step (Time.fixedDeltaTime, the first frame always has one); Update; coroutines;
// LateUpdate; then the end-of-frame work: Destroy'ed objects (OnDisable,
// OnDestroy), scene loads asked for during the frame and pending LoadSceneAsync operations.
// Exceptions thrown by messages and coroutines are logged with Debug.LogException, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static readonly List<GameObject> sceneObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<KeyValuePair<Object, double>> timedDestroys = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        internal static readonly List<Action> pendingSceneLoads = new List<Action>();
        internal static readonly List<AsyncOperation> pendingAsync = new List<AsyncOperation>();
        private static double fixedAccumulator = -1;

        internal static bool inFrame;

        /// <summary>Folder of the text assets that Resources.Load reads.</summary>
        public static string ResourcesRoot { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Application.persistentDataPath (PlayerPrefs live there).</summary>
        public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "UnityStandIn", "PersistentData");

        /// <summary>Application.platform; a desktop player by default.</summary>
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.LinuxPlayer;

        /// <summary>Application.systemLanguage.</summary>
        public static SystemLanguage SystemLanguage { get; set; } = SystemLanguage.English;

        /// <summary>What Application.internetReachability answers.</summary>
        public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>Debug.isDebugBuild.</summary>
        public static bool IsDebugBuild { get; set; }

        /// <summary>Set once the game called Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        // ---------------------------------------------------------------- host calls

        public static void Frame(float deltaTime = 1f / 60f)
        {
            inFrame = true;
            try
            {
                Time.Advance(deltaTime);
                RunStarts();
                if (fixedAccumulator < 0)
                {
                    fixedAccumulator = Time.fixedDeltaTime;
                }
                else
                {
                    fixedAccumulator += Time.deltaTime;
                }
                while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6 && Time.fixedDeltaTime > 0f)
                {
                    fixedAccumulator -= Time.fixedDeltaTime;
                    Time.inFixedStep = true;
                    Tick("FixedUpdate");
                    Time.inFixedStep = false;
                }
                Tick("Update");
                RunCoroutines();
                Tick("LateUpdate");
                EndOfFrame();
            }
            finally
            {
                inFrame = false;
                Time.inFixedStep = false;
            }
        }

        public static void Frames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++)
            {
                Frame(deltaTime);
            }
        }

        /// <summary>Runs as many frames as it takes for this much game time to pass.</summary>
        public static void RunSeconds(float seconds, float deltaTime = 1f / 60f)
        {
            int count = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
            Frames(Math.Max(count, 1), deltaTime);
        }

        /// <summary>Registers an asset that Resources.Load(path) returns; '\' and '/' are the same.</summary>
        public static void RegisterPrefab(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if ((object)go != null)
            {
                MakeAsset(go);
                go.activeFlag = true;
            }
            assets[NormalizePath(path)] = asset;
        }

        /// <summary>A scene that SceneManager.LoadScene(name) builds.</summary>
        public static void RegisterScene(string name, Action build)
        {
            for (int i = 0; i < scenes.Count; i++)
            {
                if (scenes[i].Key == name)
                {
                    scenes[i] = new KeyValuePair<string, Action>(name, build);
                    return;
                }
            }
            scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static void ApplicationPause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
        }

        // ---------------------------------------------------------------- registries

        /// <summary>Resource paths use '/'; only Windows also takes a backslash as a separator.</summary>
        internal static string NormalizePath(string path)
        {
            bool windows = Platform == RuntimePlatform.WindowsPlayer || Platform == RuntimePlatform.WindowsEditor;
            return (windows ? (path ?? "").Replace('\\', '/') : (path ?? "")).Trim('/');
        }

        internal static Object FindAsset(string path)
        {
            Object o;
            return assets.TryGetValue(NormalizePath(path), out o) && !Object.IsNull(o) ? o : null;
        }

        internal static void AddSceneObject(GameObject go) { sceneObjects.Add(go); }

        /// <summary>A Single scene load: every root not kept by DontDestroyOnLoad is destroyed.</summary>
        internal static void DestroySceneObjects()
        {
            foreach (GameObject go in sceneObjects.ToArray())
            {
                if (!go.destroyed && (object)go.transformComponent.parentTransform == null && !go.keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in sceneObjects.ToArray())
            {
                if (!go.destroyed && go.IsLive)
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<Object> FindLive(Type type, bool all)
        {
            foreach (GameObject go in LiveObjects())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                        if (!all)
                        {
                            yield break;
                        }
                    }
                }
            }
        }

        private static List<GameObject> Tree(GameObject root)
        {
            List<GameObject> list = new List<GameObject>();
            Stack<Transform> stack = new Stack<Transform>();
            stack.Push(root.transformComponent);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                list.Add(t.owner);
                for (int i = t.children.Count - 1; i >= 0; i--)
                {
                    stack.Push(t.children[i]);
                }
            }
            return list;
        }

        internal static void MakeAsset(GameObject root)
        {
            foreach (GameObject go in Tree(root))
            {
                go.isAsset = true;
                sceneObjects.Remove(go);
                foreach (Component c in go.components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        behaviours.Remove(mb);
                        StopCoroutines(mb, co => true);
                    }
                }
            }
        }

        /// <summary>Puts a freshly cloned hierarchy into the scene and wakes what is active.</summary>
        internal static void AddClonedTree(GameObject root)
        {
            foreach (GameObject go in Tree(root))
            {
                sceneObjects.Add(go);
                foreach (Component c in go.components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        behaviours.Add(mb);
                    }
                }
            }
            if (root.IsLive)
            {
                Activate(root);
            }
        }

        // ---------------------------------------------------------------- lifecycle

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || c.owner.isAsset)
            {
                return;
            }
            behaviours.Add(mb);
            if (c.owner.IsLive)
            {
                Awaken(mb);
            }
        }

        private static void Awaken(MonoBehaviour mb)
        {
            mb.awoken = true;
            Messages.Call(mb, "Awake");
            if (!mb.destroyed && mb.enabledFlag && mb.owner.IsLive)
            {
                Messages.Call(mb, "OnEnable");
            }
        }

        /// <summary>Called after activeSelf or the parent changed: OnEnable/OnDisable down the hierarchy.</summary>
        internal static void LiveChanged(GameObject go, bool wasLive)
        {
            if (go.isAsset || go.destroyed || wasLive == go.IsLive)
            {
                return;
            }
            if (wasLive)
            {
                Deactivate(go);
            }
            else
            {
                Activate(go);
            }
        }

        private static void Activate(GameObject root)
        {
            foreach (GameObject go in Tree(root))
            {
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.destroyed || !go.IsLive)
                    {
                        continue;
                    }
                    if (!mb.awoken)
                    {
                        Awaken(mb);
                    }
                    else if (mb.enabledFlag)
                    {
                        Messages.Call(mb, "OnEnable");
                    }
                }
            }
        }

        /// <summary>OnDisable for the enabled behaviours of a hierarchy that was live; its coroutines stop.</summary>
        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed)
                {
                    continue;
                }
                if (mb.awoken && mb.enabledFlag)
                {
                    Messages.Call(mb, "OnDisable");
                }
                StopCoroutines(mb, co => true);
            }
            foreach (Transform child in go.transformComponent.children.ToArray())
            {
                if (child.owner.activeFlag && !child.owner.destroyed)
                {
                    Deactivate(child.owner);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || mb.destroyed || (object)mb.owner == null || !mb.owner.IsLive)
            {
                return;
            }
            if (!mb.awoken)
            {
                Awaken(mb);
            }
            else
            {
                Messages.Call(mb, mb.enabledFlag ? "OnEnable" : "OnDisable");
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (delay > 0f)
            {
                timedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.timeD + delay));
            }
            else if (!destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            GameObject go = obj as GameObject;
            if ((object)go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Component c = obj as Component;
            if ((object)c != null)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    if (mb.awoken && mb.enabledFlag && mb.owner.IsLive)
                    {
                        Messages.Call(mb, "OnDisable");
                    }
                    if (mb.awoken)
                    {
                        Messages.Call(mb, "OnDestroy");
                    }
                    Forget(mb);
                }
                c.owner.components.Remove(c);
                c.destroyed = true;
                return;
            }
            if (obj is ScriptableObject)
            {
                Messages.Call(obj, "OnDisable");
                Messages.Call(obj, "OnDestroy");
            }
            obj.destroyed = true;
        }

        private static void DestroyGameObject(GameObject root)
        {
            if (root.IsLive)
            {
                Deactivate(root);
            }
            List<GameObject> tree = Tree(root);
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.awoken && !mb.destroyed)
                    {
                        Messages.Call(mb, "OnDestroy");
                    }
                }
            }
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        Forget(mb);
                    }
                }
                go.destroyed = true;
                sceneObjects.Remove(go);
            }
            Transform p = root.transformComponent.parentTransform;
            if ((object)p != null)
            {
                p.children.Remove(root.transformComponent);
            }
        }

        private static void Forget(MonoBehaviour mb)
        {
            behaviours.Remove(mb);
            StopCoroutines(mb, co => true);
        }

        // ---------------------------------------------------------------- frame phases

        private static void RunStarts()
        {
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour mb = behaviours[i];
                if (!mb.started && mb.awoken && !mb.destroyed && mb.enabledFlag && mb.owner.IsLive)
                {
                    mb.started = true;
                    IEnumerator routine = Messages.Call(mb, "Start") as IEnumerator;
                    if (routine != null && !mb.destroyed && mb.owner.IsLive)
                    {
                        StartCoroutine(mb, routine);
                    }
                }
            }
        }

        private static void Tick(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && !mb.destroyed && mb.enabledFlag && mb.owner.IsLive && Messages.Has(mb.GetType(), message))
                {
                    Messages.Call(mb, message);
                }
            }
        }

        private static void Broadcast(string message, object arg)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.destroyed && mb.owner.IsLive)
                {
                    object result;
                    Messages.Send(mb, message, arg, arg != null, out result);
                }
            }
        }

        private static void EndOfFrame()
        {
            for (int i = timedDestroys.Count - 1; i >= 0; i--)
            {
                if (timedDestroys[i].Value <= Time.timeD + 1e-6)
                {
                    QueueDestroy(timedDestroys[i].Key, 0f);
                    timedDestroys.RemoveAt(i);
                }
            }
            while (destroyQueue.Count > 0)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
            Action[] loads = pendingSceneLoads.ToArray();
            pendingSceneLoads.Clear();
            foreach (Action load in loads)
            {
                load();
            }
            foreach (AsyncOperation op in pendingAsync.ToArray())
            {
                if (op.startFrame >= Time.frameCount)
                {
                    continue;
                }
                if (!op.allowSceneActivation)
                {
                    continue;
                }
                pendingAsync.Remove(op);
                if (op.completion != null)
                {
                    op.completion();
                }
                op.Finish();
            }
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (ReferenceEquals(co.owner, owner) && !co.done && match(co))
                {
                    co.done = true;
                    coroutines.Remove(co);
                }
            }
        }

        /// <summary>Runs the coroutine until its next yield and records what it waits for.</summary>
        private static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    co.stack.Clear();
                }
                if (co.done)
                {
                    return;
                }
                if (!more)
                {
                    if (co.stack.Count > 0)
                    {
                        co.stack.Pop();
                    }
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                        coroutines.Remove(co);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                IEnumerator nested = current as IEnumerator;
                if (nested != null)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingFor = current;
                co.yieldFrame = Time.frameCount;
                WaitForSeconds wait = current as WaitForSeconds;
                if (wait != null)
                {
                    co.resumeTime = Time.timeD + wait.seconds;
                }
                return;
            }
        }

        private static bool Ready(Coroutine co)
        {
            if (Time.frameCount <= co.yieldFrame)
            {
                return false;
            }
            object w = co.waitingFor;
            if (w is WaitForSeconds)
            {
                return Time.timeD >= co.resumeTime - 1e-5;
            }
            Coroutine c = w as Coroutine;
            if (c != null)
            {
                return c.done;
            }
            AsyncOperation op = w as AsyncOperation;
            if (op != null)
            {
                return op.isDone;
            }
            // In this stub any other yielded value, including WaitForEndOfFrame and
            // WaitForFixedUpdate, resumes after the Update of the next frame. In Unity,
            // WaitForEndOfFrame resumes at the end of the same frame, and WaitForFixedUpdate
            // resumes after the next FixedUpdate.
            return true;
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && Ready(co))
                {
                    Advance(co);
                }
            }
        }
    }
}

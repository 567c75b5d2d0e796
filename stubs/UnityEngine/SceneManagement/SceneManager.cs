// Stand-in for UnityEngine.SceneManagement (plain stand-in of the engine): SceneManager, Scene,
// LoadSceneMode. Scenes are builders registered by the host (EngineHost.RegisterScene). A Single
// load destroys every scene object that
// DontDestroyOnLoad does not keep, then runs the builder (an unknown name gives an empty scene).
// LoadScene from the host loads at once; from inside a frame it loads at that frame's end, as
// Unity loads on the next frame. LoadSceneAsync completes at the end of a following frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal string sceneName;

        public string name { get { return sceneName; } }
    }

    public static class SceneManager
    {
        private static Scene active = new Scene { sceneName = "" };

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (EngineHost.inFrame)
            {
                EngineHost.pendingSceneLoads.Add(() => Load(sceneName, mode));
            }
            else
            {
                Load(sceneName, mode);
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            op.startFrame = Time.frameCount;
            op.completion = () => Load(sceneName, mode);
            EngineHost.pendingAsync.Add(op);
            return op;
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                EngineHost.DestroySceneObjects();
                Time.LevelLoaded();
            }
            Action build = null;
            List<KeyValuePair<string, Action>> scenes = EngineHost.scenes;
            for (int i = 0; i < scenes.Count; i++)
            {
                if (scenes[i].Key == sceneName)
                {
                    build = scenes[i].Value;
                }
            }
            Scene scene = new Scene { sceneName = sceneName };
            if (mode == LoadSceneMode.Single)
            {
                active = scene;
            }
            if (build != null)
            {
                build();
            }
            if (sceneLoaded != null)
            {
                sceneLoaded(scene, mode);
            }
        }
    }
}

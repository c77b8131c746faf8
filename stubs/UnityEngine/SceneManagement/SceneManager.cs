// Stand-in for Unity's engine part UnityEngine.SceneManagement (engine not available here), written for this
// project. Scenes are C# build actions the host registers; loading destroys the current scene's roots (not
// Engine.PrefabRoot) and runs the build with Awake/OnEnable held until it is complete, as a scene load does.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        public string name { get; }
        public int buildIndex { get; }
        public bool isLoaded => name != null && name == SceneManager.activeName;
        public bool IsValid() => name != null;
        public GameObject[] GetRootGameObjects() => new List<GameObject>(Engine.SceneRoots).ToArray();
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<string> order = new List<string>();
        static readonly List<(string name, AsyncOperation op, int frame)> pending = new List<(string, AsyncOperation, int)>();
        internal static string activeName;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        // Host API: the scene `name` is made by `build` (it creates the scene's root objects).
        public static void RegisterScene(string name, Action build)
        {
            if (!scenes.ContainsKey(name)) order.Add(name);
            scenes[name] = build;
        }

        public static Scene GetActiveScene() => new Scene(activeName, activeName == null ? -1 : order.IndexOf(activeName));
        public static int sceneCount => activeName == null ? 0 : 1;
        public static int sceneCountInBuildSettings => order.Count;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!scenes.ContainsKey(sceneName)) { Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been registered"); return; }
            Load(sceneName, mode);
        }
        public static void LoadScene(int sceneBuildIndex) => LoadScene(order[sceneBuildIndex]);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!scenes.ContainsKey(sceneName)) { Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been registered"); return null; }
            var op = new AsyncOperation { progress = 0.9f };
            pending.Add((sceneName, op, Engine.FrameCount));
            return op;
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(order[sceneBuildIndex]);

        // Called at the start of each frame: async loads asked for in an earlier frame happen now.
        internal static void ProcessPendingLoads()
        {
            for (int i = 0; i < pending.Count; i++)
            {
                var (name, op, frame) = pending[i];
                if (frame >= Engine.FrameCount || !op.allowSceneActivation) continue;
                pending.RemoveAt(i--);
                Load(name, LoadSceneMode.Single);
                op.Complete();
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var root in new List<GameObject>(Engine.SceneRoots)) Engine.DestroyNow(root);
            Engine.BuildSuspended(scenes[name]);
            activeName = name;
            Time.levelLoadTime = Time.timeAsDouble;
            try { sceneLoaded?.Invoke(GetActiveScene(), mode); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Reset() { scenes.Clear(); order.Clear(); pending.Clear(); activeName = null; sceneLoaded = null; }
    }
}

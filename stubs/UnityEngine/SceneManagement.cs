// Stand-in for UnityEngine.SceneManagement: loading a scene at the end of the frame destroys what
// DontDestroyOnLoad didn't keep, makes it the active scene, has Engine.sceneBuilder build its
// contents (scene files are not in the project) and raises sceneLoaded.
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
        internal Scene(string name) { this.name = name; }

        public string name { get; }
    }

    public static class SceneManager
    {
        private static string activeScene = string.Empty;
        private static string pendingScene;

        // Every scene loaded since the last Engine.Reset(), in order.
        public static readonly List<string> loadedScenes = new List<string>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene(activeScene); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { pendingScene = sceneName; }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation operation = new AsyncOperation();
            operation.complete = () => Load(sceneName);
            Engine.operations.Add(operation);
            return operation;
        }

        internal static void LoadPendingScene()
        {
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                Load(name);
            }
        }

        private static void Load(string sceneName)
        {
            Engine.DestroyRoots(false);
            activeScene = sceneName;
            loadedScenes.Add(sceneName);
            Time.LevelLoaded();
            Engine.sceneBuilder?.Invoke(sceneName);
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }

        internal static void ResetScenes()
        {
            activeScene = string.Empty;
            pendingScene = null;
            loadedScenes.Clear();
            sceneLoaded = null;
        }
    }
}

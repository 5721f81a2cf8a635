// Stand-in for Unity's scene loading (UnityEngine.SceneManagement) over the build settings the host
// registers with Engine.AddScene: a load happens at the end of the frame it is asked for in (asked
// for between frames, at the end of the next one); every object
// not kept by DontDestroyOnLoad is destroyed, the scene's build code runs, Awake runs for its
// objects and activeSceneChanged is raised. Also UnityEngine.Events.UnityAction.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene active = new Scene { name = string.Empty, buildIndex = -1 };
        private static int pending = -1;

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static int sceneCountInBuildSettings
        {
            get { return Engine.scenes.Count; }
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= Engine.scenes.Count)
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it is not in the build settings");
                return;
            }

            pending = sceneBuildIndex;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            int index = Engine.scenes.FindIndex(s => s.Key == sceneName);

            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }

            pending = index;
        }

        internal static void LoadPending()
        {
            if (pending < 0)
            {
                return;
            }

            KeyValuePair<string, System.Action> scene = Engine.scenes[pending];
            Scene previous = active;
            active = new Scene { name = scene.Key, buildIndex = pending };
            pending = -1;

            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.transform.parent == null && !go.keptOnLoad)
                {
                    Engine.DestroyNow(go);
                }
            }

            Engine.Purge();
            Engine.building = true;

            try
            {
                scene.Value();
            }
            finally
            {
                Engine.building = false;
            }

            Engine.AwakeAll();
            activeSceneChanged?.Invoke(previous, active);
        }
    }
}

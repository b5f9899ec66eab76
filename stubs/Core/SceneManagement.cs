// Stand-in for UnityEngine.SceneManagement (UnityEngine.CoreModule): scenes the host registered, loaded single or additive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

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

        public string name
        {
            get { return sceneName; }
        }

        public bool isLoaded
        {
            get { return sceneName != null && SceneManager.loaded.Contains(sceneName); }
        }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<string> loaded = new List<string>();
        private static string pendingSingle;
        private static readonly List<string> pendingAdditive = new List<string>();

        internal static string NameOf(string nameOrPath)
        {
            return Path.GetFileNameWithoutExtension(nameOrPath);
        }

        public static Scene GetSceneByName(string name)
        {
            // Unity searches only the loaded scenes and gives an invalid Scene when none matches,
            // but this stub wraps any name as given. A path therefore keeps its folder and
            // extension, and isLoaded, which checks bare names, then reads false.
            return new Scene { sceneName = name };
        }

        // Like Unity, a single load takes effect at the end of the current frame.
        public static void LoadScene(string sceneName)
        {
            Require(sceneName);
            pendingAdditive.Clear();
            if (Engine.inFrame) pendingSingle = sceneName;
            else LoadSingleNow(sceneName);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Require(sceneName);
            if (mode == LoadSceneMode.Single)
            {
                // Outside a frame this builds the scene before the call returns, whereas a Unity
                // async load never finishes within the call.
                LoadScene(sceneName);
            }
            else
            {
                pendingAdditive.Add(sceneName);
            }
            return new AsyncOperation();
        }

        private static void Require(string sceneName)
        {
            if (!builders.ContainsKey(NameOf(sceneName)))
            {
                throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            }
        }

        internal static void LoadSingleNow(string sceneName)
        {
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.transform.parent == null && !go.persistent) Engine.DestroyNow(go);
            }
            loaded.Clear();
            Build(NameOf(sceneName));
        }

        private static void Build(string name)
        {
            string previous = Engine.targetScene;
            Engine.targetScene = name;
            Engine.BeginDefer();
            try
            {
                builders[name]();
            }
            catch (Exception e)
            {
                Engine.ReportException(e);
            }
            finally
            {
                loaded.Add(name);
                Engine.targetScene = loaded.FirstOrDefault() ?? name;
                Engine.EndDefer();
            }
        }

        // Objects the new scene destroys in Awake go at once, as they would at the end of the load's frame.
        internal static bool ProcessSingleLoad()
        {
            if (pendingSingle == null) return false;
            string name = pendingSingle;
            pendingSingle = null;
            LoadSingleNow(name);
            return true;
        }

        internal static void ProcessAdditiveLoads()
        {
            if (pendingAdditive.Count == 0) return;
            string[] names = pendingAdditive.ToArray();
            pendingAdditive.Clear();
            foreach (string n in names) Build(NameOf(n));
        }

        internal static void Reset()
        {
            loaded.Clear();
            pendingAdditive.Clear();
            pendingSingle = null;
        }
    }
}

// Stand-in for the Unity player loop's entry: the one class the console host calls to register
// layers, assets and scenes, feed input, run frames and quit.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static IReadOnlyList<Exception> Errors
        {
            get { return Engine.errors; }
        }

        public static TextWriter Log
        {
            get { return Engine.log; }
            set { Engine.log = value; }
        }

        public static bool QuitRequested
        {
            get { return Engine.quitRequested; }
        }

        public static IReadOnlyList<string> LoadedScenes
        {
            get { return SceneManager.loaded; }
        }

        public static IEnumerable<GameObject> Objects
        {
            get { return Engine.LiveObjects(); }
        }

        // Forget the whole world: objects, assets, scenes, layers, input and time.
        public static void Reset()
        {
            Engine.Reset();
            Resources.assets.Clear();
            SceneManager.builders.Clear();
            SceneManager.Reset();
            LayerMask.names.Clear();
            Physics.Reset();
            InputRuntime.Reset();
            PlayerPrefs.Reload();
        }

        public static void SetLayer(string name, int layer)
        {
            LayerMask.names[name] = layer;
        }

        // Builds an asset (prefab or ScriptableObject): objects made inside are never updated or found.
        public static T Asset<T>(Func<T> build) where T : Object
        {
            Engine.assetDepth++;
            try
            {
                return build();
            }
            finally
            {
                Engine.assetDepth--;
            }
        }

        public static void RegisterResource(string name, Object asset)
        {
            Resources.assets[name] = asset;
        }

        public static void RegisterScene(string path, Action build)
        {
            SceneManager.builders[SceneManager.NameOf(path)] = build;
        }

        public static void LoadScene(string path)
        {
            SceneManager.LoadSingleNow(path);
        }

        // One frame of the player loop, for that much real time.
        public static void Step(float seconds)
        {
            Engine.Frame(seconds);
        }

        public static void Press(string action)
        {
            InputRuntime.PressAction(action);
        }

        public static void Hold(string action)
        {
            InputRuntime.HoldAction(action);
        }

        public static void Release(string action)
        {
            InputRuntime.ReleaseAction(action);
        }

        public static void Move(float x, float z)
        {
            InputRuntime.SetMove(new Vector3(x, 0f, z));
        }

        public static void Key(KeyCode key)
        {
            InputRuntime.PressKey(key);
        }

        public static void Focus(bool hasFocus)
        {
            Engine.Broadcast("OnApplicationFocus", hasFocus);
        }

        // Application quit: OnApplicationQuit, then every object is destroyed, then preferences are written.
        public static void Quit()
        {
            Engine.Broadcast("OnApplicationQuit");
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (go.transform.parent == null) Engine.DestroyNow(go);
            }
            PlayerPrefs.Save();
        }
    }
}

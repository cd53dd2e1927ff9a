// Stand-in for the Unity engine's SceneManager: the start registers each scene (name, build index, a builder that
// makes its objects in code); loading destroys what is not DontDestroyOnLoad and builds the new scene.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly List<KeyValuePair<Scene, Action>> scenes = new List<KeyValuePair<Scene, Action>>();
        static Scene active = new Scene { name = "", buildIndex = -1 };

        /// The start's part: a scene the game can load, built by code as the engine's loader would.
        public static void Register(string name, int buildIndex, Action build)
        {
            scenes.RemoveAll(s => s.Key.buildIndex == buildIndex);
            scenes.Add(new KeyValuePair<Scene, Action>(new Scene { name = name, buildIndex = buildIndex }, build));
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        static KeyValuePair<Scene, Action> Lookup(Func<Scene, bool> match, string what)
        {
            foreach (var s in scenes)
            {
                if (match(s.Key))
                {
                    return s;
                }
            }
            throw new ArgumentException("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings");
        }

        /// Builds a scene now: what the start does for scene 0, and what a load does at the end of its frame.
        public static void LoadNow(int buildIndex)
        {
            Build(Lookup(s => s.buildIndex == buildIndex, buildIndex.ToString()));
        }

        static void Build(KeyValuePair<Scene, Action> scene)
        {
            EngineLoop.ClearScene();
            active = scene.Key;
            using (EngineLoop.Suspend())
            {
                scene.Value();
            }
            EngineLoop.SyncAll();
        }

        public static void LoadScene(int buildIndex)
        {
            var s = Lookup(x => x.buildIndex == buildIndex, buildIndex.ToString());
            EngineLoop.PendingLoad = () => Build(s);
        }

        public static void LoadScene(string name)
        {
            var s = Lookup(x => x.name == name, name);
            EngineLoop.PendingLoad = () => Build(s);
        }

        public static AsyncOperation LoadSceneAsync(int buildIndex)
        {
            var s = Lookup(x => x.buildIndex == buildIndex, buildIndex.ToString());
            return new AsyncOperation(() => Build(s));
        }

        public static AsyncOperation LoadSceneAsync(string name)
        {
            var s = Lookup(x => x.name == name, name);
            return new AsyncOperation(() => Build(s));
        }
    }
}

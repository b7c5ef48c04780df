// Stand-in of the Unity engine: scenes, which the host registers by name as code that builds them.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    internal sealed class SceneRecord
    {
        internal string name;
        internal int handle;
    }

    /// <summary>
    /// Only name and equality exist here. Unity's Scene also has buildIndex, path, isLoaded, handle
    /// and IsValid.
    /// </summary>
    public struct Scene
    {
        private readonly SceneRecord record;

        internal Scene(SceneRecord record)
        {
            this.record = record;
        }

        public string name
        {
            get { return record == null ? null : record.name; }
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return ReferenceEquals(a.record, b.record);
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Scene scene && this == scene;
        }

        public override int GetHashCode()
        {
            return record == null ? 0 : record.handle;
        }
    }

    /// <summary>
    /// Only loading by name exists here. Unity's sceneLoaded event, SetActiveScene,
    /// UnloadSceneAsync and the build-index overloads are absent, so the active scene changes only
    /// through a Single load or the first load.
    /// </summary>
    public static class SceneManager
    {
        private sealed class PendingLoad
        {
            public string Name;
            public LoadSceneMode Mode;
            public AsyncOperation Operation;
        }

        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<SceneRecord> loaded = new List<SceneRecord>();
        private static readonly List<PendingLoad> pending = new List<PendingLoad>();
        private static SceneRecord activeScene;
        private static SceneRecord buildingScene;
        private static SceneRecord dontDestroyOnLoadScene;
        private static int nextHandle;

        public static Scene GetActiveScene()
        {
            return new Scene(EnsureActiveScene());
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!CheckKnown(sceneName))
            {
                return;
            }
            pending.Add(new PendingLoad { Name = sceneName, Mode = mode });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!CheckKnown(sceneName))
            {
                return null;
            }
            AsyncOperation operation = new AsyncOperation();
            pending.Add(new PendingLoad { Name = sceneName, Mode = mode, Operation = operation });
            return operation;
        }

        private static bool CheckKnown(string sceneName)
        {
            if (sceneName != null && builders.ContainsKey(sceneName))
            {
                return true;
            }
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        // ---------------- Host side ----------------

        internal static void Register(string name, Action build)
        {
            builders[name] = build;
        }

        // Loads requested during the frame, run at its end.
        internal static void ProcessPendingLoads()
        {
            while (pending.Count > 0)
            {
                PendingLoad load = pending[0];
                pending.RemoveAt(0);
                LoadNow(load.Name, load.Mode, load.Operation);
            }
        }

        internal static void LoadNow(string name, LoadSceneMode mode, AsyncOperation operation)
        {
            Action build;
            if (name == null || !builders.TryGetValue(name, out build))
            {
                throw new ArgumentException("No scene registered with the name '" + name + "'.");
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in EngineHost.SnapshotGameObjects())
                {
                    if (!go.isDestroyed && !go.IsAsset && go.transform.parentTransform is null && !ReferenceEquals(go.sceneRecord, dontDestroyOnLoadScene))
                    {
                        EngineHost.DestroyNow(go);
                    }
                }
                loaded.Clear();
                activeScene = null;
            }
            SceneRecord record = new SceneRecord { name = name, handle = ++nextHandle };
            loaded.Add(record);
            if (activeScene == null)
            {
                activeScene = record;
            }
            SceneRecord previousBuilding = buildingScene;
            buildingScene = record;
            EngineHost.BeginDeferral();
            try
            {
                build();
            }
            finally
            {
                buildingScene = previousBuilding;
                EngineHost.EndDeferral();
            }
            if (operation != null)
            {
                operation.progress = 1f;
                operation.isDone = true;
            }
        }

        // The scene a new GameObject goes into: the one being built, else the active one.
        internal static SceneRecord SceneForNewObject()
        {
            return buildingScene ?? EnsureActiveScene();
        }

        private static SceneRecord EnsureActiveScene()
        {
            if (activeScene == null)
            {
                activeScene = new SceneRecord { name = "Untitled", handle = ++nextHandle };
                loaded.Add(activeScene);
            }
            return activeScene;
        }

        internal static void MoveToDontDestroyOnLoad(GameObject go)
        {
            if (dontDestroyOnLoadScene == null)
            {
                dontDestroyOnLoadScene = new SceneRecord { name = "DontDestroyOnLoad", handle = ++nextHandle };
            }
            go.RootObject.sceneRecord = dontDestroyOnLoadScene;
        }

        internal static void Reset()
        {
            builders.Clear();
            loaded.Clear();
            pending.Clear();
            activeScene = null;
            buildingScene = null;
            dontDestroyOnLoadScene = null;
        }
    }
}

// Stand-in of the Unity engine: the host's handle (not Unity API). It does the engine's part:
// registers scenes and resources, steps frames and calls the scripts' lifecycle messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<Component> pendingStart = new List<Component>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<KeyValuePair<Object, double>> delayedDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly List<Component> deferred = new List<Component>();
        private static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        private static int deferDepth;
        private static int destroyedSinceCompaction;
        private static bool inFrame;

        /// <summary>Every line written by Debug.Log*, with its "[Warning] "-style prefix.</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>Unscaled length of one frame, in seconds.</summary>
        public static float FrameTime { get; set; } = 1f / 60f;

        /// <summary>Runs after each fixed step's FixedUpdate calls (physics hooks in here).</summary>
        public static event Action AfterFixedUpdate;

        /// <summary>Set by Application.Quit().</summary>
        public static bool IsQuitRequested { get; internal set; }

        /// <summary>What Application.platform reports.</summary>
        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.LinuxPlayer;

        // ---------------- Setup ----------------

        public static void RegisterScene(string name, Action build)
        {
            SceneManagement.SceneManager.Register(name, build);
        }

        public static void RegisterResource(string path, Object asset)
        {
            resources[path] = asset;
        }

        /// <summary>Names a layer, as the project's tags and layers settings do.</summary>
        public static void NameLayer(int layer, string name)
        {
            LayerMask.layerNames[layer] = name;
        }

        internal static Object FindResource(string path)
        {
            Object asset;
            return resources.TryGetValue(path, out asset) && asset != null ? asset : null;
        }

        /// <summary>Loads the scene at once (Single mode) and runs its Awake/OnEnable calls.</summary>
        public static void LoadFirstScene(string name)
        {
            SceneManagement.SceneManager.LoadNow(name, SceneManagement.LoadSceneMode.Single, null);
            ProcessDestroys();
        }

        /// <summary>An asset GameObject: in no scene, never gets lifecycle calls; Instantiate it to use it.</summary>
        public static GameObject NewPrefab(string name)
        {
            return new GameObject(name, true);
        }

        /// <summary>A blank audio asset of that length in seconds, as an imported sound file is to the game.</summary>
        public static AudioClip NewAudioClip(string name, float length)
        {
            return new AudioClip(name, length);
        }

        /// <summary>Sets a field by name (private and base-class fields too), as a scene file would.</summary>
        public static void SetField(object target, string fieldName, object value)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }
            FieldInfo field = SerializedFields.FindField(target.GetType(), fieldName);
            if (field == null)
            {
                throw new ArgumentException("No field '" + fieldName + "' on " + target.GetType().FullName);
            }
            if (value != null && !field.FieldType.IsInstanceOfType(value) && value is IConvertible && typeof(IConvertible).IsAssignableFrom(field.FieldType))
            {
                value = field.FieldType.IsEnum ? Enum.ToObject(field.FieldType, value) : Convert.ChangeType(value, field.FieldType);
            }
            field.SetValue(target, value);
        }

        // ---------------- Input ----------------

        /// <summary>A key, joystick button or mouse button (KeyCode.Mouse0..2) goes down or up; seen from the next frame.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            Input.SetKey(key, down);
        }

        /// <summary>The first joystick's axis by number, -1..1.</summary>
        public static void SetJoystickAxis(int axis, float value)
        {
            Input.SetJoystickAxis(axis, value);
        }

        /// <summary>A finger touches (Began), moves (Moved) or lifts (Ended) at a screen point.</summary>
        public static void SetTouch(int fingerId, Vector2 position, TouchPhase phase)
        {
            Input.SetTouch(fingerId, position, phase);
        }

        // ---------------- Frames ----------------

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            if (inFrame)
            {
                throw new InvalidOperationException("EngineHost.Step called from inside a frame.");
            }
            inFrame = true;
            try
            {
                // Each frame is given the fixed FrameTime as its length in this stub, whereas in
                // Unity a frame's delta time follows the real time the frame took.
                Time.BeginFrame(FrameTime);
                while (Time.NextFixedStep())
                {
                    RunPendingStarts();
                    CallOnAll("FixedUpdate");
                    // Nothing simulates physics in this stub beyond the handlers added to
                    // AfterFixedUpdate; Unity runs its own physics step at this point, after
                    // FixedUpdate.
                    AfterFixedUpdate?.Invoke();
                    Time.EndFixedStep();
                }
                RunPendingStarts();
                CallOnAll("Update");
                Coroutines.ResumeAfterUpdate();
                RunPendingStarts();
                CallOnAll("LateUpdate");
                // No OnGUI messages are sent in this stub, while Unity calls OnGUI on enabled
                // scripts during each frame's rendering.
                Camera.RenderAll();
                Coroutines.ResumeEndOfFrame();
                ProcessDestroys();
                SceneManagement.SceneManager.ProcessPendingLoads();
                ProcessDestroys();
            }
            finally
            {
                Input.EndFrame();
                Time.EndFixedStep();
                inFrame = false;
            }
        }

        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Step();
            }
        }

        /// <summary>Runs frames until that much unscaled time has passed (or Application.Quit is called).</summary>
        public static void RunFor(float seconds)
        {
            double end = Time.unscaledTimeAsDouble + seconds - 1e-6;
            while (Time.unscaledTimeAsDouble < end && !IsQuitRequested)
            {
                Step();
            }
        }

        /// <summary>Sends OnApplicationQuit to every live script, then unloads everything, as the engine does on exit.</summary>
        public static void Quit()
        {
            foreach (Component component in SnapshotComponents())
            {
                if (component is MonoBehaviour && IsLive(component.gameObject) && !component.isDestroyed)
                {
                    MessageLookup.Send(component, "OnApplicationQuit");
                }
            }
            foreach (GameObject go in SnapshotGameObjects())
            {
                if (!go.isDestroyed && !go.IsAsset && go.transform.parentTransform is null)
                {
                    DestroyNow(go);
                }
            }
            IsQuitRequested = true;
        }

        /// <summary>Back to a fresh state, without calling any game code.</summary>
        public static void Reset()
        {
            foreach (GameObject go in gameObjects)
            {
                go.isDestroyed = true;
                foreach (Component component in go.components)
                {
                    component.isDestroyed = true;
                }
            }
            gameObjects.Clear();
            destroyedSinceCompaction = 0;
            pendingStart.Clear();
            pendingDestroy.Clear();
            delayedDestroy.Clear();
            deferred.Clear();
            resources.Clear();
            deferDepth = 0;
            inFrame = false;
            Log.Clear();
            FrameTime = 1f / 60f;
            IsQuitRequested = false;
            Platform = RuntimePlatform.LinuxPlayer;
            Coroutines.Clear();
            Time.Reset();
            SceneManagement.SceneManager.Reset();
            Screen.Reset();
            QualitySettings.vSyncCount = 1;
            Input.Reset();
        }

        // ---------------- Registry ----------------

        internal static void RegisterGameObject(GameObject go)
        {
            gameObjects.Add(go);
        }

        internal static GameObject[] SnapshotGameObjects()
        {
            if (destroyedSinceCompaction > 0)
            {
                gameObjects.RemoveAll(go => go.isDestroyed);
                destroyedSinceCompaction = 0;
            }
            return gameObjects.ToArray();
        }

        private static List<Component> SnapshotComponents()
        {
            List<Component> result = new List<Component>();
            foreach (GameObject go in SnapshotGameObjects())
            {
                result.AddRange(go.components);
            }
            return result;
        }

        /// <summary>For other stand-in parts (physics, UI): components of the type on live scene objects.</summary>
        internal static List<T> LiveComponents<T>() where T : Component
        {
            List<T> result = new List<T>();
            foreach (GameObject go in SnapshotGameObjects())
            {
                if (!IsLive(go))
                {
                    continue;
                }
                foreach (Component component in go.components)
                {
                    if (component is T match && !component.isDestroyed)
                    {
                        result.Add(match);
                    }
                }
            }
            return result;
        }

        // A scene object that is active in the hierarchy and not destroyed.
        internal static bool IsLive(GameObject go)
        {
            return !go.isDestroyed && !go.IsAsset && go.activeInHierarchy;
        }

        // ---------------- Lifecycle ----------------

        /// <summary>While deferring, Awake/OnEnable of new components wait for EndDeferral.</summary>
        internal static void BeginDeferral()
        {
            deferDepth++;
        }

        internal static void EndDeferral()
        {
            deferDepth--;
            if (deferDepth > 0)
            {
                return;
            }
            deferDepth = 0;
            Component[] waiting = deferred.ToArray();
            deferred.Clear();
            foreach (Component component in waiting)
            {
                if (!component.isDestroyed && IsLive(component.gameObject))
                {
                    Activate(component);
                }
            }
        }

        internal static void ComponentAdded(Component component)
        {
            if (!IsLive(component.gameObject))
            {
                return;
            }
            if (deferDepth > 0)
            {
                deferred.Add(component);
                return;
            }
            Activate(component);
        }

        // Awake (first time), then OnEnable if enabled.
        private static void Activate(Component component)
        {
            if (!component.awakened)
            {
                component.awakened = true;
                SerializedFields.FillDefaults(component);
                // A canvas, the one engine component with an Awake of its own, fits the screen there.
                if (component is MonoBehaviour || component is Canvas)
                {
                    MessageLookup.Send(component, "Awake");
                }
                if (component.isDestroyed || !IsLive(component.gameObject))
                {
                    return;
                }
            }
            if (component is Behaviour behaviour && !behaviour.enabledFlag)
            {
                return;
            }
            if (!component.enabledState)
            {
                component.enabledState = true;
                if (!component.started)
                {
                    pendingStart.Add(component);
                }
                if (component is MonoBehaviour)
                {
                    MessageLookup.Send(component, "OnEnable");
                }
            }
        }

        private static void Deactivate(Component component)
        {
            if (component.enabledState)
            {
                component.enabledState = false;
                if (component is MonoBehaviour)
                {
                    MessageLookup.Send(component, "OnDisable");
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!IsLive(behaviour.gameObject))
            {
                return;
            }
            if (behaviour.enabledFlag)
            {
                if (!behaviour.awakened && deferDepth > 0)
                {
                    return;
                }
                Activate(behaviour);
            }
            else
            {
                Deactivate(behaviour);
            }
        }

        // Called after SetActive or a parent change: enables or disables the whole subtree.
        internal static void LiveStateChanged(GameObject go, bool wasLive)
        {
            bool nowLive = IsLive(go);
            if (wasLive == nowLive)
            {
                return;
            }
            foreach (GameObject member in go.transform.SelfAndDescendants())
            {
                if (nowLive)
                {
                    if (!IsLive(member))
                    {
                        continue;
                    }
                    foreach (Component component in member.components.ToArray())
                    {
                        if (deferDepth > 0 && !component.awakened)
                        {
                            deferred.Add(component);
                        }
                        else
                        {
                            Activate(component);
                        }
                    }
                }
                else
                {
                    foreach (Component component in member.components.ToArray())
                    {
                        Deactivate(component);
                        if (component is MonoBehaviour script)
                        {
                            Coroutines.StopAll(script);
                        }
                    }
                }
            }
        }

        private static void RunPendingStarts()
        {
            while (pendingStart.Count > 0)
            {
                Component[] waiting = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (Component component in waiting)
                {
                    if (component.started || component.isDestroyed || !component.enabledState)
                    {
                        continue;
                    }
                    component.started = true;
                    if (component is MonoBehaviour script)
                    {
                        object result = MessageLookup.Send(script, "Start");
                        if (result is IEnumerator routine && IsLive(script.gameObject))
                        {
                            script.StartCoroutine(routine);
                        }
                    }
                }
            }
        }

        private static void CallOnAll(string message)
        {
            foreach (Component component in SnapshotComponents())
            {
                if (component is MonoBehaviour && component.started && component.enabledState && !component.isDestroyed)
                {
                    MethodInfo method = MessageLookup.Find(component.GetType(), message);
                    if (method != null)
                    {
                        MessageLookup.Invoke(method, component, null);
                    }
                }
            }
        }

        internal static void CallScriptableObjectCreated(ScriptableObject instance)
        {
            MessageLookup.Send(instance, "Awake");
            MessageLookup.Send(instance, "OnEnable");
        }

        // ---------------- Destruction ----------------

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (delay > 0f)
            {
                delayedDestroy.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + delay));
            }
            else if (!pendingDestroy.Contains(obj))
            {
                pendingDestroy.Add(obj);
            }
        }

        private static void ProcessDestroys()
        {
            for (int i = delayedDestroy.Count - 1; i >= 0; i--)
            {
                if (Time.timeAsDouble >= delayedDestroy[i].Value - 1e-6)
                {
                    pendingDestroy.Insert(0, delayedDestroy[i].Key);
                    delayedDestroy.RemoveAt(i);
                }
            }
            while (pendingDestroy.Count > 0)
            {
                Object obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.isDestroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component component)
            {
                Deactivate(component);
                if (component is MonoBehaviour script)
                {
                    if (component.awakened)
                    {
                        MessageLookup.Send(script, "OnDestroy");
                    }
                    Coroutines.StopAll(script);
                }
                component.gameObject.components.Remove(component);
                component.isDestroyed = true;
            }
            else
            {
                if (obj is ScriptableObject)
                {
                    MessageLookup.Send(obj, "OnDisable");
                    MessageLookup.Send(obj, "OnDestroy");
                }
                obj.isDestroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> members = go.transform.SelfAndDescendants();
            foreach (GameObject member in members)
            {
                foreach (Component component in member.components.ToArray())
                {
                    Deactivate(component);
                }
            }
            foreach (GameObject member in members)
            {
                foreach (Component component in member.components.ToArray())
                {
                    if (component is MonoBehaviour script && !component.isDestroyed)
                    {
                        if (component.awakened)
                        {
                            MessageLookup.Send(script, "OnDestroy");
                        }
                        Coroutines.StopAll(script);
                    }
                }
            }
            Transform parent = go.transform.parentTransform;
            if (!(parent is null))
            {
                parent.children.Remove(go.transform);
            }
            foreach (GameObject member in members)
            {
                member.isDestroyed = true;
                foreach (Component component in member.components)
                {
                    component.isDestroyed = true;
                }
                destroyedSinceCompaction++;
            }
        }
    }
}

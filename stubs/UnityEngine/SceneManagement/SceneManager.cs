// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager (core module): load/unload scenes by name or index with events;
// what a scene holds is registered by the host (Engine.RegisterScene) as code that builds its GameObjects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public class SceneManager
    {
        internal sealed class SceneData
        {
            public int Handle;
            public string Name;
            public string Path;
            public int BuildIndex = -1;
            public bool Loaded;
            public readonly List<GameObject> Roots = new List<GameObject>();
        }

        sealed class Definition
        {
            public string Name;
            public int BuildIndex;
            public Action<Scene> Populate;
        }

        static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
        static readonly List<int> s_LoadOrder = new List<int>();
        static readonly List<Definition> s_Definitions = new List<Definition>();
        static readonly List<(AsyncOperation op, Action run)> s_Pending = new List<(AsyncOperation, Action)>();
        static int s_NextHandle = 1;
        static int s_Active;
        static int s_DontDestroy;
        static int s_Populating;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static SceneData GetData(int handle) => handle != 0 && s_Scenes.TryGetValue(handle, out var d) ? d : null;

        static SceneData NewScene(string name, int buildIndex)
        {
            var d = new SceneData { Handle = s_NextHandle++, Name = name, BuildIndex = buildIndex, Loaded = true, Path = $"Assets/Scenes/{name}.unity" };
            s_Scenes[d.Handle] = d;
            s_LoadOrder.Add(d.Handle);
            return d;
        }

        internal static Scene SceneForNewObjects()
        {
            if (s_Populating != 0 && s_Scenes.ContainsKey(s_Populating)) return new Scene(s_Populating);
            if (s_Active == 0 || !s_Scenes.ContainsKey(s_Active))
            {
                var d = NewScene("SampleScene", -1);
                s_Active = d.Handle;
            }
            return new Scene(s_Active);
        }

        internal static void MoveToDontDestroyOnLoad(GameObject go)
        {
            if (s_DontDestroy == 0)
            {
                var d = new SceneData { Handle = s_NextHandle++, Name = "DontDestroyOnLoad", BuildIndex = -1, Loaded = true, Path = "" };
                s_Scenes[d.Handle] = d;
                s_DontDestroy = d.Handle;
            }
            go.m_Scene.RemoveRoot(go);
            go.m_Scene = new Scene(s_DontDestroy);
            go.m_Scene.AddRoot(go);
        }

        internal static IEnumerable<GameObject> AllRootObjects()
        {
            var handles = s_LoadOrder.ToList();
            if (s_DontDestroy != 0) handles.Add(s_DontDestroy);
            foreach (var h in handles)
                if (s_Scenes.TryGetValue(h, out var d))
                    foreach (var r in d.Roots.ToArray())
                        if (!r.m_Destroyed) yield return r;
        }

        // ---- registration (host) ----

        internal static void Register(string name, Action<Scene> populate)
        {
            var existing = s_Definitions.FirstOrDefault(d => d.Name == name);
            if (existing != null) { existing.Populate = populate; return; }
            s_Definitions.Add(new Definition { Name = name, BuildIndex = s_Definitions.Count, Populate = populate });
        }

        internal static bool IsRegistered(string name) => Find(name) != null;

        internal static bool IsRegistered(int index) => index >= 0 && index < s_Definitions.Count;

        static Definition Find(string nameOrPath)
        {
            if (nameOrPath == null) return null;
            string n = System.IO.Path.GetFileNameWithoutExtension(nameOrPath);
            return s_Definitions.FirstOrDefault(d => d.Name == nameOrPath) ?? s_Definitions.FirstOrDefault(d => string.Equals(d.Name, n, StringComparison.OrdinalIgnoreCase));
        }

        // ---- queries ----

        public static int sceneCount => s_LoadOrder.Count;

        public static int loadedSceneCount => s_LoadOrder.Count(h => s_Scenes[h].Loaded);

        public static int sceneCountInBuildSettings => s_Definitions.Count;

        /// <summary>
        /// When no scene is active, this creates and activates one named SampleScene, whereas Unity
        /// always has a loaded active scene to return.
        /// </summary>
        public static Scene GetActiveScene() => SceneForNewObjects();

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid() || !scene.isLoaded || scene.m_Handle == s_DontDestroy) return false;
            var old = GetActiveScene();
            s_Active = scene.m_Handle;
            if (old != scene) activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        public static Scene GetSceneAt(int index) => new Scene(s_LoadOrder[index]);

        public static Scene GetSceneByName(string name)
        {
            foreach (var h in s_LoadOrder)
                if (s_Scenes[h].Name == name) return new Scene(h);
            return default;
        }

        public static Scene GetSceneByPath(string scenePath)
        {
            foreach (var h in s_LoadOrder)
                if (s_Scenes[h].Path == scenePath) return new Scene(h);
            return default;
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            foreach (var h in s_LoadOrder)
                if (s_Scenes[h].BuildIndex == buildIndex) return new Scene(h);
            return default;
        }

        public static Scene CreateScene(string sceneName) => CreateScene(sceneName, new CreateSceneParameters());

        /// <summary>
        /// The parameters are ignored here, unlike Unity, whose localPhysicsMode can give the new
        /// scene its own physics scene.
        /// </summary>
        public static Scene CreateScene(string sceneName, CreateSceneParameters parameters)
        {
            if (GetSceneByName(sceneName).IsValid()) throw new ArgumentException($"A scene with the name '{sceneName}' already exists.");
            var d = NewScene(sceneName, -1);
            d.Path = "";
            return new Scene(d.Handle);
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go == null) throw new ArgumentException("gameObject is null");
            if (go.transform.parent != null) throw new ArgumentException("Gameobject is not a root in a scene");
            if (!scene.IsValid()) throw new ArgumentException("Scene is invalid");
            go.m_Scene.RemoveRoot(go);
            go.m_Scene = scene;
            scene.AddRoot(go);
            foreach (var child in go.SelfAndDescendants(true)) child.m_Scene = scene;
        }

        public static void MergeScenes(Scene sourceScene, Scene destinationScene)
        {
            foreach (var r in sourceScene.GetRootGameObjects()) MoveGameObjectToScene(r, destinationScene);
            UnloadNow(sourceScene.m_Handle);
        }

        // ---- load ----

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadNextFrame(Resolve(sceneName), mode);

        /// <summary>
        /// This overload and the build-index one load and populate the scene at once, unlike Unity,
        /// where the returned scene finishes loading on the next frame; localPhysicsMode is
        /// ignored.
        /// </summary>
        public static Scene LoadScene(string sceneName, LoadSceneParameters parameters) => LoadNow(Resolve(sceneName), parameters.loadSceneMode);

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadNextFrame(Resolve(sceneBuildIndex), mode);

        /// <summary>As in Unity, a scene asked for during a frame loads at the start of the next frame; outside the frame loop (host start-up) it loads at once.</summary>
        static void LoadNextFrame(Definition def, LoadSceneMode mode)
        {
            if (def == null) return;
            if (!Engine.IsInsideLoop)
            {
                LoadNow(def, mode);
                return;
            }
            var op = new AsyncOperation();
            s_Pending.Add((op, () => LoadNow(def, mode)));
        }

        public static Scene LoadScene(int sceneBuildIndex, LoadSceneParameters parameters) => LoadNow(Resolve(sceneBuildIndex), parameters.loadSceneMode);

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => LoadAsync(Resolve(sceneName), mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters) => LoadAsync(Resolve(sceneName), parameters.loadSceneMode);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadAsync(Resolve(sceneBuildIndex), mode);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneParameters parameters) => LoadAsync(Resolve(sceneBuildIndex), parameters.loadSceneMode);

        static Definition Resolve(string name)
        {
            var d = Find(name);
            if (d == null)
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return d;
        }

        static Definition Resolve(int index)
        {
            if (index < 0 || index >= s_Definitions.Count)
            {
                Debug.LogError($"Scene with build index: {index} couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            return s_Definitions[index];
        }

        static Scene LoadNow(Definition def, LoadSceneMode mode)
        {
            if (def == null) return default;
            if (mode == LoadSceneMode.Single)
            {
                foreach (var h in s_LoadOrder.ToArray()) UnloadNow(h);
            }
            var data = NewScene(def.Name, def.BuildIndex);
            var scene = new Scene(data.Handle);
            int previousPopulating = s_Populating;
            s_Populating = data.Handle;
            Lifecycle.Suspend();
            try
            {
                def.Populate?.Invoke(scene);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                s_Populating = previousPopulating;
                Lifecycle.Resume(data.Roots);
            }
            if (mode == LoadSceneMode.Single || s_Active == 0 || !s_Scenes.ContainsKey(s_Active))
            {
                var old = s_Active != 0 && s_Scenes.ContainsKey(s_Active) ? new Scene(s_Active) : default;
                s_Active = data.Handle;
                Time.s_LevelLoadTime = Time.s_Time;
                sceneLoaded?.Invoke(scene, mode);
                activeSceneChanged?.Invoke(old, scene);
            }
            else sceneLoaded?.Invoke(scene, mode);
            return scene;
        }

        static AsyncOperation LoadAsync(Definition def, LoadSceneMode mode)
        {
            if (def == null) return null;
            var op = new AsyncOperation();
            s_Pending.Add((op, () => LoadNow(def, mode)));
            return op;
        }

        /// <summary>Runs the scene loads/unloads asked for asynchronously (next frame; a load waits while allowSceneActivation is false).</summary>
        internal static void ProcessAsyncOperations()
        {
            if (s_Pending.Count == 0) return;
            foreach (var p in s_Pending.ToArray())
            {
                if (!p.op.allowSceneActivation)
                {
                    p.op.SetProgress(0.9f);
                    continue;
                }
                s_Pending.Remove(p);
                p.run();
                p.op.Complete();
            }
        }

        // ---- unload ----

        static void UnloadNow(int handle)
        {
            if (!s_Scenes.TryGetValue(handle, out var data) || handle == s_DontDestroy) return;
            foreach (var root in data.Roots.ToArray())
                if (!root.m_Destroyed) Object.DestroyImmediate(root);
            data.Loaded = false;
            s_LoadOrder.Remove(handle);
            var scene = new Scene(handle);
            sceneUnloaded?.Invoke(scene);
            s_Scenes.Remove(handle);
            if (s_Active == handle) s_Active = s_LoadOrder.Count > 0 ? s_LoadOrder[0] : 0;
        }

        static AsyncOperation UnloadAsync(int handle)
        {
            if (!s_Scenes.ContainsKey(handle) || handle == s_DontDestroy) return null;
            if (s_LoadOrder.Count <= 1)
            {
                Debug.LogWarning("Unloading the last loaded scene is not supported.");
                return null;
            }
            var op = new AsyncOperation();
            s_Pending.Add((op, () => UnloadNow(handle)));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadAsync(GetSceneByBuildIndex(sceneBuildIndex).m_Handle);
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadAsync(GetSceneByName(sceneName).m_Handle);
        public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadAsync(scene.m_Handle);
        /// <summary>
        /// The options argument is dropped here, unlike Unity, where UnloadAllEmbeddedSceneObjects
        /// also unloads the scene's embedded assets.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex, UnloadSceneOptions options) => UnloadSceneAsync(sceneBuildIndex);
        public static AsyncOperation UnloadSceneAsync(string sceneName, UnloadSceneOptions options) => UnloadSceneAsync(sceneName);
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options) => UnloadSceneAsync(scene);

        /// <summary>
        /// Both overloads return true even when no scene matched and nothing was unloaded, unlike
        /// Unity, which returns false when the scene could not be unloaded.
        /// </summary>
        [Obsolete] public static bool UnloadScene(string sceneName) { UnloadNow(GetSceneByName(sceneName).m_Handle); return true; }
        [Obsolete] public static bool UnloadScene(Scene scene) { UnloadNow(scene.m_Handle); return true; }

        internal static void Reset()
        {
            s_Scenes.Clear();
            s_LoadOrder.Clear();
            s_Pending.Clear();
            s_Active = 0;
            s_DontDestroy = 0;
            s_Populating = 0;
        }
    }
}

// Stand-in for UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode). Scenes are not
// files: the start registers a builder per build index with PlayerLoopRunner.RegisterScene, and
// loading runs the builder, then wakes the scene's objects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData data) => m_Data = data;
        public string name => m_Data?.name;
        public int buildIndex => m_Data?.buildIndex ?? -1;
        public bool isLoaded => m_Data?.isLoaded ?? false;
        public int handle => m_Data?.handle ?? 0;
        public bool IsValid() => m_Data != null;
        public GameObject[] GetRootGameObjects() => m_Data?.roots.ToArray() ?? new GameObject[0];
        public static bool operator ==(Scene a, Scene b) => a.m_Data == b.m_Data;
        public static bool operator !=(Scene a, Scene b) => a.m_Data != b.m_Data;
        public bool Equals(Scene o) => m_Data == o.m_Data;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public override string ToString() => name;
    }

    public static class SceneManager
    {
        public static int sceneCount => SceneData.s_Loaded.Count;

        public static Scene GetActiveScene() => new Scene(SceneData.s_Active);
        public static Scene GetSceneAt(int index) => new Scene(SceneData.s_Loaded[index]);

        /// <summary>Loads the registered scene on the next frame, as Unity does.</summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!PlayerLoopRunner.s_BuildScenes.ContainsKey(sceneBuildIndex)) throw new ArgumentException($"Scene with build index {sceneBuildIndex} is not registered.");
            PlayerLoopRunner.NextFrame(() => PlayerLoopRunner.LoadSceneNow(sceneBuildIndex, mode));
        }
    }
}

namespace UnityEngine
{
    /// <summary>The stand-in's scene record: its root objects and whether it is loaded (activated).</summary>
    internal sealed class SceneData
    {
        static int s_NextHandle;
        public readonly int handle = ++s_NextHandle;
        public string name;
        public int buildIndex = -1;
        public bool isLoaded;
        public readonly List<GameObject> roots = new List<GameObject>();

        internal static readonly List<SceneData> s_Loaded = new List<SceneData>();
        internal static SceneData s_Active;
        static SceneData s_DontDestroy;
        internal static SceneData DontDestroyOnLoadScene => s_DontDestroy ??= new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
        internal static bool HasDontDestroyScene => s_DontDestroy != null;
        internal static void ResetAll() { s_Loaded.Clear(); s_DontDestroy = null; s_Active = null; s_TargetSet = false; s_Target = null; EnsureActive(); }
        /// <summary>Before any scene load, objects go to an empty loaded scene, as in Unity's first scene.</summary>
        internal static void EnsureActive()
        {
            if (s_Active != null) return;
            s_Active = new SceneData { name = "Untitled", isLoaded = true };
            s_Loaded.Add(s_Active);
        }

        internal static IEnumerable<SceneData> Loaded => s_DontDestroy == null ? s_Loaded : s_Loaded.Append(s_DontDestroy);

        static SceneData s_Target;
        static bool s_TargetSet;
        /// <summary>Where new root objects go: the scene being built, none while building a prefab, else the active scene.</summary>
        internal static SceneData Target { get { if (s_TargetSet) return s_Target; EnsureActive(); return s_Active; } }
        internal static IDisposable BuildInto(SceneData scene)
        {
            var (oldT, oldSet) = (s_Target, s_TargetSet);
            s_Target = scene; s_TargetSet = true;
            return new Restore(() => { s_Target = oldT; s_TargetSet = oldSet; });
        }
        sealed class Restore : IDisposable { readonly Action a; public Restore(Action a) => this.a = a; public void Dispose() => a(); }

        internal static void AddRoot(GameObject go, SceneData s) { go.m_Scene = s; s?.roots.Add(go); }
        internal static void MoveRoot(GameObject go, SceneData s)
        {
            if (go.m_Scene == s) return;
            go.m_Scene?.roots.Remove(go);
            AddRoot(go, s);
            PlayerLoopRunner.Refresh(go);
        }
    }
}

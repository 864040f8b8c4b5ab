// Stand-in for UnityEngine's renderers and effects: Mesh, MeshFilter, Renderer, MeshRenderer,
// TrailRenderer, ParticleSystem (its modules and MinMaxCurve), Gizmos, Resources and
// UnityEngine.Experimental.Rendering.GraphicsFormat. Nothing is drawn: they keep the values set
// on them. A renderer's bounds are its transform's unit box; after each LateUpdate a renderer whose
// bounds centre is in front of an enabled camera and inside its view is visible, and the change
// sends OnBecameVisible / OnBecameInvisible to its object's running behaviours, as Unity does.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object { }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] bool m_Enabled = true;
        bool m_Instanced;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isVisible { get; private set; }

        /// <summary>The first read makes the renderer's own copies of the materials it was saved with; materials set in code are its own.</summary>
        public Material material
        {
            get { Instance(); return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = new[] { value }; m_Instanced = true; }
        }
        public Material[] materials
        {
            get { Instance(); return (Material[])m_Materials.Clone(); }
            set { m_Materials = (Material[])(value ?? new Material[0]).Clone(); m_Instanced = true; }
        }
        void Instance()
        {
            if (m_Instanced) return;
            m_Materials = m_Materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
            m_Instanced = true;
        }

        /// <summary>The world-space box around the transform's unit cube.</summary>
        public Bounds bounds => Bounds.OfUnitCube(transform);

        static Renderer() => PlayerLoopRunner.LateUpdating += UpdateVisibility;
        static void UpdateVisibility()
        {
            var cams = Camera.s_Enabled.Where(c => c != null).ToList();
            foreach (var r in Object.FindObjects(typeof(Renderer), true).Cast<Renderer>().ToList())
            {
                bool visible = r.enabled && r.gameObject.activeInHierarchy && cams.Any(c => r.SeenBy(c));
                if (visible == r.isVisible) continue;
                r.isVisible = visible;
                foreach (var b in r.GetComponents<MonoBehaviour>())
                    if (b.m_Running && !b.m_Destroyed) PlayerLoopRunner.SendMessage(b, visible ? "OnBecameVisible" : "OnBecameInvisible");
            }
        }
        bool SeenBy(Camera cam)
        {
            var v = cam.WorldToViewportPoint(bounds.center);
            return v.z >= cam.nearClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class TrailRenderer : Renderer
    {
        [SerializeField] bool m_Emitting = true;
        public bool emitting { get => m_Emitting; set => m_Emitting = value; }
    }

    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] float m_ConstantMin, m_ConstantMax;
            public float constantMin { get => m_ConstantMin; set => m_ConstantMin = value; }
            public float constantMax { get => m_ConstantMax; set => m_ConstantMax = value; }
            public MinMaxCurve(float constant) { m_ConstantMin = m_ConstantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        // Each module is a view onto its particle system, as in Unity: a copy writes through.
        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem s) => m_System = s;
            public MinMaxCurve startLifetime { get => m_System.m_StartLifetime; set => m_System.m_StartLifetime = value; }
        }
        public struct ShapeModule
        {
            readonly ParticleSystem m_System;
            internal ShapeModule(ParticleSystem s) => m_System = s;
            public Vector3 position { get => m_System.m_ShapePosition; set => m_System.m_ShapePosition = value; }
            public Vector3 scale { get => m_System.m_ShapeScale; set => m_System.m_ShapeScale = value; }
            public float randomPositionAmount { get => m_System.m_ShapeRandomPosition; set => m_System.m_ShapeRandomPosition = value; }
        }
        public struct ForceOverLifetimeModule
        {
            readonly ParticleSystem m_System;
            internal ForceOverLifetimeModule(ParticleSystem s) => m_System = s;
            public MinMaxCurve x { get => m_System.m_Force[0]; set => m_System.m_Force[0] = value; }
            public MinMaxCurve y { get => m_System.m_Force[1]; set => m_System.m_Force[1] = value; }
            public MinMaxCurve z { get => m_System.m_Force[2]; set => m_System.m_Force[2] = value; }
        }
        public struct TrailModule
        {
            readonly ParticleSystem m_System;
            internal TrailModule(ParticleSystem s) => m_System = s;
            public MinMaxCurve widthOverTrail { get => m_System.m_TrailWidth; set => m_System.m_TrailWidth = value; }
        }

        [SerializeField] MinMaxCurve m_StartLifetime = 5f, m_TrailWidth = 1f;
        [SerializeField] Vector3 m_ShapePosition, m_ShapeScale = Vector3.one;
        [SerializeField] float m_ShapeRandomPosition;
        [SerializeField] MinMaxCurve[] m_Force = new MinMaxCurve[3];

        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public ForceOverLifetimeModule forceOverLifetime => new ForceOverLifetimeModule(this);
        public TrailModule trails => new TrailModule(this);
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    /// <summary>Plain: gizmos are editor drawings; nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class Resources
    {
        /// <summary>Plain: nothing to unload; completes at once.</summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }
}

namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat { None = 0 }
}

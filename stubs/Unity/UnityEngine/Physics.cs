// Stand-in for UnityEngine's 3D physics as the project calls it: Collider, Rigidbody, WheelCollider,
// WheelHit, WheelFrictionCurve, Physics, RaycastHit and LayerMask. There is no solver: a force
// changes a body's velocity and each fixed step moves a non-kinematic body by it, with no gravity,
// drag or contact; torques turn nothing and a wheel touches no ground.
// Physics.Raycast is real geometry against the enabled colliders of active objects (triggers too
// unless queriesHitTriggers is off), each a box of
// one unit around its transform (so the transform's scale sizes it). Once a frame, after
// FixedUpdate, a trigger collider that starts or stops overlapping another collider (their
// world-space boxes) sends OnTriggerEnter / OnTriggerExit(other) to both objects' behaviours, as
// Unity does (here no Rigidbody is needed).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true, m_IsTrigger;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }

        /// <summary>Distance along the ray to where it enters the collider's unit box, or null if it misses or starts inside.</summary>
        internal float? Intersect(Ray ray)
        {
            var t = transform;
            var o = t.InverseTransformPoint(ray.origin);
            var d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f) { if (Mathf.Abs(o[i]) > 0.5f) return null; continue; }
                float a = (-0.5f - o[i]) / d[i], b = (0.5f - o[i]) / d[i];
                near = Mathf.Max(near, Mathf.Min(a, b)); far = Mathf.Min(far, Mathf.Max(a, b));
            }
            return near <= far && near > 0f ? near : (float?)null;
        }

        static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();
        static Collider() => PlayerLoopRunner.PreUpdating += UpdateTriggers;
        static void UpdateTriggers()
        {
            var all = Object.FindObjects(typeof(Collider), false).Cast<Collider>().Where(c => c.enabled).OrderBy(c => c.GetInstanceID())
                .Select(c => (c, box: Bounds.OfUnitCube(c.transform))).ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if ((all[i].c.m_IsTrigger || all[j].c.m_IsTrigger) && all[i].c.gameObject != all[j].c.gameObject && all[i].box.Intersects(all[j].box))
                        now.Add((all[i].c, all[j].c));
            foreach (var p in now.Where(p => !s_Touching.Contains(p)).ToList()) { Tell(p.Item1, p.Item2, "OnTriggerEnter"); Tell(p.Item2, p.Item1, "OnTriggerEnter"); }
            foreach (var p in s_Touching.Where(p => !now.Contains(p)).ToList()) { Tell(p.Item1, p.Item2, "OnTriggerExit"); Tell(p.Item2, p.Item1, "OnTriggerExit"); }
            s_Touching = now;
        }
        /// <summary>Like Unity, trigger messages reach disabled behaviours too.</summary>
        static void Tell(Collider to, Collider other, string message)
        {
            if (to == null || !to.gameObject.activeInHierarchy) return;
            foreach (var b in to.GetComponents<MonoBehaviour>()) if (b.m_Awoken && !b.m_Destroyed) PlayerLoopRunner.SendMessage(b, message, other);
        }
    }

    public class Rigidbody : Component
    {
        [SerializeField] bool m_IsKinematic;
        public Vector3 linearVelocity { get; set; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        /// <summary>Sets the rotation at once (no interpolation).</summary>
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;
        static Rigidbody() => PlayerLoopRunner.FixedUpdated += Move;
        /// <summary>A force over one fixed step on a body of unit mass (ForceMode.Force).</summary>
        public void AddForce(Vector3 force) => linearVelocity += force * Time.fixedDeltaTime;
        static void Move()
        {
            foreach (var b in Object.FindObjects(typeof(Rigidbody), false).Cast<Rigidbody>())
                if (!b.m_IsKinematic) b.transform.position += b.linearVelocity * Time.fixedDeltaTime;
        }
        /// <summary>Plain: no solver, the torque turns nothing.</summary>
        public void AddTorque(Vector3 torque) { }
    }

    public struct WheelFrictionCurve
    {
        public float stiffness { get; set; }
    }

    public struct WheelHit
    {
        public Vector3 point, normal, forwardDir, sidewaysDir;
        public float forwardSlip, sidewaysSlip;
    }

    public class WheelCollider : Collider
    {
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }
        /// <summary>Degrees per second; stays 0 (no solver turns the wheel).</summary>
        public float rotationSpeed { get; set; }
        public WheelFrictionCurve forwardFriction { get; set; } = new WheelFrictionCurve { stiffness = 1f };
        public WheelFrictionCurve sidewaysFriction { get; set; } = new WheelFrictionCurve { stiffness = 1f };
        /// <summary>Plain: the wheel touches no ground.</summary>
        public bool GetGroundHit(out WheelHit hit) { hit = default; return false; }
        /// <summary>The wheel's place: the collider's position, turned by the steer angle.</summary>
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.position;
            quat = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f);
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        const int IgnoreRaycastLayer = 2;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        /// <summary>Whether raycasts hit trigger colliders (the project's physics setting).</summary>
        public static bool queriesHitTriggers { get; set; } = true;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray, out hitInfo, maxDistance, ~(1 << IgnoreRaycastLayer));
        /// <summary>The nearest enabled collider of an active object on a layer in the mask that the ray enters within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (var c in Object.FindObjects(typeof(Collider), false).Cast<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !queriesHitTriggers)) continue;
                if (c.Intersect(ray) is float d && d <= best) { best = d; hitInfo.collider = c; }
            }
            return hitInfo.collider != null;
        }
    }

    public struct LayerMask
    {
        // Unity's built-in layers; a project layer gets the next free user layer (8 to 31) the first time it is named.
        static readonly List<string> s_Names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };

        public static int NameToLayer(string layerName)
        {
            int i = s_Names.IndexOf(layerName);
            if (i >= 0 || string.IsNullOrEmpty(layerName) || s_Names.Count >= 32) return i;
            s_Names.Add(layerName);
            return s_Names.Count - 1;
        }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }
}

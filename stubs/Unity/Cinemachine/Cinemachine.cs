// Stand-in for Cinemachine 2 (namespace Cinemachine) as the project calls it. The virtual cameras
// are plain (they keep their targets; no brain moves the camera). The smooth path and dolly cart
// are real enough to fly: the enabled cart advances m_Position (in path units: 0 at the first
// waypoint, 1 at the second, ...) by m_Speed per second and sits on its path, the waypoints joined
// by straight segments.
using System;
using UnityEngine;

namespace Cinemachine
{
    public struct AxisState
    {
        public interface IInputAxisProvider
        {
            float GetAxisValue(int axis);
        }
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow { get; set; }
        public Transform LookAt { get; set; }
    }

    public class CinemachineFreeLook : MonoBehaviour { }

    public class CinemachineSmoothPath : MonoBehaviour
    {
        [Serializable]
        public struct Waypoint
        {
            public Vector3 position;
            public float roll;
        }

        public Waypoint[] m_Waypoints = new Waypoint[0];
        internal float MaxPos => Mathf.Max(0, m_Waypoints.Length - 1);
        /// <summary>Plain: distances are not cached, so there is nothing to drop.</summary>
        public void InvalidateDistanceCache() { }
        /// <summary>The world point at a path position (clamped to the path).</summary>
        public Vector3 EvaluatePosition(float pos)
        {
            if (m_Waypoints.Length == 0) return transform.position;
            pos = Mathf.Clamp(pos, 0f, MaxPos);
            int i = Mathf.Min(Mathf.FloorToInt(pos), m_Waypoints.Length - 1), j = Mathf.Min(i + 1, m_Waypoints.Length - 1);
            return transform.TransformPoint(Vector3.LerpUnclamped(m_Waypoints[i].position, m_Waypoints[j].position, pos - i));
        }
    }

    public class CinemachineDollyCart : MonoBehaviour
    {
        public CinemachineSmoothPath m_Path;
        public float m_Speed;
        public float m_Position;

        void Update()
        {
            m_Position += m_Speed * Time.deltaTime;
            if (m_Path == null) return;
            m_Position = Mathf.Clamp(m_Position, 0f, m_Path.MaxPos);
            transform.position = m_Path.EvaluatePosition(m_Position);
        }
    }
}

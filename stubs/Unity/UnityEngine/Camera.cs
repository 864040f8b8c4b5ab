// Stand-in for UnityEngine.Camera (plain: no rendering; Camera.main and the projection math
// between world, viewport and screen points) and UnityEngine.Ray.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_Origin, m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get => m_Origin; set => m_Origin = value; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
        public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;
        public override string ToString() => $"Origin: {m_Origin}, Dir: {m_Direction}";
    }

    public sealed class Camera : Behaviour
    {
        internal static readonly List<Camera> s_Enabled = new List<Camera>();
        void OnEnable() => s_Enabled.Add(this);
        void OnDisable() => s_Enabled.Remove(this);

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main => s_Enabled.FirstOrDefault(c => c != null && c.CompareTag("MainCamera"));

        [SerializeField] float m_FieldOfView = 60f, m_NearClip = 0.3f, m_OrthographicSize = 5f;
        [SerializeField] bool m_Orthographic;
        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public float nearClipPlane { get => m_NearClip; set => m_NearClip = value; }
        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public RenderTexture targetTexture { get; set; }
        /// <summary>
        /// Unity's pixelWidth and pixelHeight are the size of the camera's pixelRect, which its
        /// viewport rect can shrink. This stub has no viewport rect, so they always give the whole
        /// target texture or the whole screen.
        /// </summary>
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        /// <summary>
        /// Once aspect is set here, it stays fixed for good. This stub has no ResetAspect, which in
        /// Unity makes the aspect follow the screen or target size again.
        /// </summary>
        public float aspect { get => m_Aspect ?? (float)pixelWidth / pixelHeight; set => m_Aspect = value; }
        float? m_Aspect;

        float TanHalf => Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
        Vector3 ToLocal(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var l = ToLocal(position);
            float hx, hy;
            if (m_Orthographic) { hy = m_OrthographicSize; hx = hy * aspect; }
            else { hy = l.z * TanHalf; hx = hy * aspect; }
            return new Vector3((l.x / hx + 1f) * 0.5f, (l.y / hy + 1f) * 0.5f, l.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) { var v = WorldToViewportPoint(position); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f, z = position.z;
            var l = m_Orthographic ? new Vector3(nx * m_OrthographicSize * aspect, ny * m_OrthographicSize, z) : new Vector3(nx * z * TanHalf * aspect, ny * z * TanHalf, z);
            return transform.position + transform.rotation * l;
        }
        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        public Ray ViewportPointToRay(Vector3 position)
        {
            var near = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClip));
            var dir = m_Orthographic ? transform.forward : near - transform.position;
            return new Ray(near, dir);
        }
        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
        public static float VerticalToHorizontalFieldOfView(float verticalFieldOfView, float aspectRatio) =>
            2f * Mathf.Atan(Mathf.Tan(verticalFieldOfView * 0.5f * Mathf.Deg2Rad) * aspectRatio) * Mathf.Rad2Deg;
    }
}

using Unity.Entities;
using Unity.Mathematics;

namespace Components
{
    /// <summary>
    /// Singleton snapshot of the main camera for the star systems, taken each frame: its pose, its
    /// view cone (nearClipping to farClipping, fieldOfView in degrees) and whether the media swap
    /// animation runs.
    /// </summary>
    public struct CameraData : IComponentData
    {
        public float3 position;
        public float3 forward;
        public float3 up;
        public float nearClipping;
        public float farClipping;
        public float fieldOfView;
        public bool isMediasSwapingAnimationActive;
    }
}

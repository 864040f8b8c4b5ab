using Unity.Entities;
using Unity.Mathematics;

namespace Components
{
    /// <summary>
    /// A drifting star: it moves at speed towards destination, a point radius away from defaultPos,
    /// and picks a new one on arrival.
    /// </summary>
    public struct Movable : IComponentData
    {
        public float3 defaultPos;
        public float3 destination;
        public float radius;
        public float speed;
    }
}

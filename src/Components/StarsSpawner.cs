using Unity.Entities;
using Unity.Mathematics;

namespace Components
{
    /// <summary>
    /// Singleton baked from StarsSpawnerAuthoring: the star prefab, how many stars to spawn, and
    /// the shell they fill, from 500 units out to envairementRadius around spawningAreaCentrePos.
    /// </summary>
    public struct StarsSpawner : IComponentData
    {
        public Entity prefab;
        public int count;
        public float envairementRadius;
        public float3 spawningAreaCentrePos;
    }
}

using Unity.Entities;

namespace Components
{
    /// <summary>
    /// Singleton baked from MediaSpawnerAuthoring: the media panel prefab and how many panels to
    /// spawn ahead, disabled.
    /// </summary>
    public struct MediaSpawner : IComponentData
    {
        public Entity prefab;
        public int count;
    }
}

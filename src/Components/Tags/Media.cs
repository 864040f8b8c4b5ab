using Unity.Entities;

namespace Components.Tags
{
    /// <summary>
    /// Marks a media panel entity spawned ahead by MediaSpawnerSystem.
    /// </summary>
    public struct Media : IComponentData
    {
    }
}

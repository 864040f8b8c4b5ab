using Unity.Entities;

namespace Components
{
    /// <summary>
    /// Keeps an entity, and what hangs under it, disabled when its parent is enabled.
    /// </summary>
    public struct KeepDisabled : IComponentData
    {
    }
}

// Stand-in for Unity.Entities' ComponentLookup and BufferLookup: random access to one component
// type of any entity (writing through a read-only lookup throws, as in Unity).
using System;

namespace Unity.Entities
{
    public struct ComponentLookup<T> where T : struct, IComponentData
    {
        EntityManager m_Manager;
        readonly bool m_ReadOnly;
        internal ComponentLookup(EntityManager manager, bool isReadOnly) { m_Manager = manager; m_ReadOnly = isReadOnly; }
        /// <summary>Brings the lookup up to date for this update.</summary>
        public void Update(ref SystemState state) => m_Manager = state.EntityManager;
        public bool HasComponent(Entity entity) => m_Manager.HasComponent(entity, typeof(T));
        public T this[Entity entity]
        {
            get => m_Manager.GetComponentData<T>(entity);
            set
            {
                if (m_ReadOnly) throw new InvalidOperationException($"The ComponentLookup<{typeof(T).Name}> is read-only; it cannot be written to.");
                m_Manager.SetComponentData(entity, value);
            }
        }
    }

    public struct BufferLookup<T> where T : struct, IBufferElementData
    {
        EntityManager m_Manager;
        internal BufferLookup(EntityManager manager, bool isReadOnly) => m_Manager = manager;
        public void Update(ref SystemState state) => m_Manager = state.EntityManager;
        public bool HasBuffer(Entity entity) => m_Manager.HasComponent(entity, typeof(T));
        public DynamicBuffer<T> this[Entity entity] => m_Manager.GetBuffer<T>(entity);
    }
}

// Stand-in for Unity.Entities' entity and component kinds: Entity, IComponentData (struct or class
// components), IBufferElementData with DynamicBuffer, the built-in Disabled, Prefab and
// LinkedEntityGroup, and ComponentType.
using System;
using System.Collections.Generic;

namespace Unity.Entities
{
    /// <summary>An entity handle: an index into its world's entities and the version it had when created.</summary>
    public struct Entity : IEquatable<Entity>, IComparable<Entity>
    {
        public int Index;
        public int Version;
        public static Entity Null => default;
        public bool Equals(Entity other) => Index == other.Index && Version == other.Version;
        public override bool Equals(object obj) => obj is Entity e && Equals(e);
        public override int GetHashCode() => Index * 397 ^ Version;
        public int CompareTo(Entity other) => Index != other.Index ? Index.CompareTo(other.Index) : Version.CompareTo(other.Version);
        public static bool operator ==(Entity a, Entity b) => a.Equals(b);
        public static bool operator !=(Entity a, Entity b) => !a.Equals(b);
        public override string ToString() => Equals(Null) ? "Entity.Null" : $"Entity({Index}:{Version})";
    }

    /// <summary>A component: a struct (plain data) or a class (a managed component).</summary>
    public interface IComponentData { }
    /// <summary>An element of a DynamicBuffer component.</summary>
    public interface IBufferElementData { }

    /// <summary>Marks an entity that queries skip unless they ask for disabled entities.</summary>
    public struct Disabled : IComponentData { }
    /// <summary>Marks a prefab entity: queries skip it, and its instances lose the tag.</summary>
    public struct Prefab : IComponentData { }
    /// <summary>The entities instantiated and destroyed together with the one that holds this buffer (itself first).</summary>
    public struct LinkedEntityGroup : IBufferElementData { public Entity Value; }

    /// <summary>A component type and how a query accesses it.</summary>
    public struct ComponentType
    {
        internal Type m_Type;
        internal bool m_ReadOnly;
        public static ComponentType ReadOnly<T>() => new ComponentType { m_Type = typeof(T), m_ReadOnly = true };
        public static ComponentType ReadWrite<T>() => new ComponentType { m_Type = typeof(T) };
        public static implicit operator ComponentType(Type type) => new ComponentType { m_Type = type };
        public override string ToString() => m_Type?.Name ?? "None";
    }

    /// <summary>An entity's buffer component; the handle shares the stored elements.</summary>
    public struct DynamicBuffer<T> where T : struct
    {
        internal List<T> m_List;
        internal DynamicBuffer(List<T> list) => m_List = list;
        public bool IsCreated => m_List != null;
        public int Length => m_List.Count;
        public T this[int index] { get => m_List[index]; set => m_List[index] = value; }
        public int Add(T elem) { m_List.Add(elem); return m_List.Count - 1; }
        public void RemoveAt(int index) => m_List.RemoveAt(index);
        public void Clear() => m_List.Clear();
        public List<T>.Enumerator GetEnumerator() => m_List.GetEnumerator();
    }
}

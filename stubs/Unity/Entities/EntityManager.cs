// Stand-in for Unity.Entities.EntityManager: the world's entities and their components, kept in
// memory per entity (struct components boxed, buffers as lists, class components by reference),
// with instantiation (LinkedEntityGroup members copied together, Entity fields remapped to the
// copies, Prefab dropped) and structural changes that take effect at once.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Unity.Entities
{
    public sealed class EntityManager
    {
        internal sealed class Record
        {
            public int Version;
            public bool Alive;
            public readonly Dictionary<Type, object> Components = new Dictionary<Type, object>();
        }
        internal readonly List<Record> m_Records = new List<Record>();
        /// <summary>For each component type, the indexes of the entities that have it.</summary>
        internal readonly Dictionary<Type, HashSet<int>> m_ByType = new Dictionary<Type, HashSet<int>>();
        readonly Stack<int> m_Free = new Stack<int>();
        internal readonly World m_World;
        internal EntityManager(World world) => m_World = world;

        // ---- entities ----
        public Entity CreateEntity(params ComponentType[] types)
        {
            var e = CreateRaw();
            foreach (var t in types) AddComponent(e, t.m_Type);
            return e;
        }
        internal Entity CreateRaw()
        {
            Check();
            Record r;
            int index;
            if (m_Free.Count > 0) { index = m_Free.Pop(); r = m_Records[index]; }
            else { index = m_Records.Count; r = new Record(); m_Records.Add(r); }
            r.Version++;
            r.Alive = true;
            return new Entity { Index = index, Version = r.Version };
        }
        public bool Exists(Entity entity) => TryRecord(entity, out _);

        /// <summary>Destroys the entity, and the members of its LinkedEntityGroup with it.</summary>
        public void DestroyEntity(Entity entity)
        {
            // A destroyed or never-created entity is silently ignored here, whereas Unity's
            // EntityManager throws an ArgumentException saying that all entities passed to it must
            // exist.
            if (!TryRecord(entity, out var r)) return;
            var group = r.Components.TryGetValue(typeof(LinkedEntityGroup), out var g) ? ((List<LinkedEntityGroup>)g).Select(x => x.Value).ToList() : null;
            Free(entity.Index, r);
            if (group != null) foreach (var member in group) if (TryRecord(member, out var mr)) Free(member.Index, mr);
        }
        void Free(int index, Record r)
        {
            foreach (var t in r.Components.Keys) m_ByType[t].Remove(index);
            r.Components.Clear();
            r.Alive = false;
            r.Version++;
            m_Free.Push(index);
        }

        /// <summary>Copies the entity (with the members of its LinkedEntityGroup); Entity fields that point
        /// inside the group point to the copies; the copies are not prefabs.</summary>
        public Entity Instantiate(Entity srcEntity)
        {
            var src = RecordOf(srcEntity);
            var members = new List<Entity> { srcEntity };
            if (src.Components.TryGetValue(typeof(LinkedEntityGroup), out var g))
                foreach (var m in (List<LinkedEntityGroup>)g) if (!members.Contains(m.Value) && Exists(m.Value)) members.Add(m.Value);
            var map = new Dictionary<Entity, Entity>();
            foreach (var m in members) map[m] = CreateRaw();
            Func<Entity, Entity> remap = x => map.TryGetValue(x, out var y) ? y : x;
            foreach (var m in members)
            {
                var to = map[m];
                foreach (var pair in m_Records[m.Index].Components.ToList())
                    if (pair.Key != typeof(Prefab)) Put(to.Index, m_Records[to.Index], pair.Key, CopyValue(pair.Value, remap));
            }
            return map[srcEntity];
        }

        // ---- components ----
        public bool HasComponent<T>(Entity entity) => HasComponent(entity, typeof(T));
        internal bool HasComponent(Entity entity, Type type) => TryRecord(entity, out var r) && r.Components.ContainsKey(type);

        /// <summary>Adds the component with its default value; false if the entity already has it.</summary>
        public bool AddComponent<T>(Entity entity) => AddComponent(entity, typeof(T));
        internal bool AddComponent(Entity entity, Type type)
        {
            var r = RecordOf(entity);
            if (r.Components.ContainsKey(type)) return false;
            Put(entity.Index, r, type, NewValue(type));
            return true;
        }
        /// <summary>Adds the component, or sets it if the entity has it already.</summary>
        public bool AddComponentData<T>(Entity entity, T componentData) where T : struct, IComponentData
        {
            var r = RecordOf(entity);
            bool added = !r.Components.ContainsKey(typeof(T));
            Put(entity.Index, r, typeof(T), componentData);
            return added;
        }
        /// <summary>Adds a managed (class) component.</summary>
        internal void AddComponentObject(Entity entity, object componentData) => SetBoxed(entity, componentData.GetType(), componentData, true);
        public bool RemoveComponent<T>(Entity entity) => RemoveComponent(entity, typeof(T));
        internal bool RemoveComponent(Entity entity, Type type) => Drop(entity.Index, RecordOf(entity), type);
        public T GetComponentData<T>(Entity entity) where T : struct, IComponentData => (T)GetBoxed(entity, typeof(T));
        public void SetComponentData<T>(Entity entity, T componentData) where T : struct, IComponentData => SetBoxed(entity, typeof(T), componentData, false);

        public DynamicBuffer<T> AddBuffer<T>(Entity entity) where T : struct, IBufferElementData
        {
            var list = new List<T>();
            Put(entity.Index, RecordOf(entity), typeof(T), list);
            return new DynamicBuffer<T>(list);
        }
        public DynamicBuffer<T> GetBuffer<T>(Entity entity) where T : struct, IBufferElementData => new DynamicBuffer<T>((List<T>)GetBoxed(entity, typeof(T)));

        public EntityQuery CreateEntityQuery(params ComponentType[] requiredComponents) => new EntityQuery(this, new EntityQueryDesc { All = requiredComponents });

        // ---- internals ----
        internal object GetBoxed(Entity entity, Type type)
        {
            var r = RecordOf(entity);
            if (!r.Components.TryGetValue(type, out var v))
                throw new ArgumentException($"A component with type:{type.Name} has not been added to the entity {entity}.");
            return v;
        }
        internal void SetBoxed(Entity entity, Type type, object value, bool add)
        {
            var r = RecordOf(entity);
            if (!add && !r.Components.ContainsKey(type))
                throw new ArgumentException($"A component with type:{type.Name} has not been added to the entity {entity}.");
            Put(entity.Index, r, type, value);
        }
        /// <summary>Stores a component value, keeping the by-type index.</summary>
        internal void Put(int index, Record r, Type type, object value)
        {
            if (!r.Components.ContainsKey(type))
            {
                if (!m_ByType.TryGetValue(type, out var set)) m_ByType[type] = set = new HashSet<int>();
                set.Add(index);
            }
            r.Components[type] = value;
        }
        internal bool Drop(int index, Record r, Type type)
        {
            if (!r.Components.Remove(type)) return false;
            m_ByType[type].Remove(index);
            return true;
        }
        internal HashSet<int> WithType(Type type) => m_ByType.TryGetValue(type, out var set) ? set : null;
        internal bool TryRecord(Entity entity, out Record record)
        {
            Check();
            record = entity.Index >= 0 && entity.Index < m_Records.Count ? m_Records[entity.Index] : null;
            if (record != null && record.Alive && record.Version == entity.Version) return true;
            record = null;
            return false;
        }
        Record RecordOf(Entity entity) => TryRecord(entity, out var r) ? r
            : throw new ArgumentException($"The entity {entity} does not exist" + (entity.Index < 0 ? " (it is a deferred entity from an EntityCommandBuffer that has not been played back)." : "."));
        internal void Check()
        {
            if (!m_World.IsCreated) throw new InvalidOperationException($"The world \"{m_World.Name}\" has been disposed.");
        }
        internal static bool IsBuffer(Type t) => typeof(IBufferElementData).IsAssignableFrom(t);
        static object NewValue(Type t) =>
            IsBuffer(t) ? Activator.CreateInstance(typeof(List<>).MakeGenericType(t))
            : t.IsValueType || t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : null;

        static readonly ConcurrentDictionary<Type, FieldInfo[]> s_EntityFields = new ConcurrentDictionary<Type, FieldInfo[]>();
        static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static FieldInfo[] EntityFields(Type t) => s_EntityFields.GetOrAdd(t, x =>
            x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(Entity)).ToArray());

        /// <summary>A copy of a stored component (a buffer's list is copied too), its Entity fields remapped.</summary>
        internal static object CopyValue(object value, Func<Entity, Entity> remap)
        {
            switch (value)
            {
                case null: return null;
                case IList list:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(Remap(RuntimeHelpers.GetObjectValue(item), remap));
                    return copy;
                default:
                    var t = value.GetType();
                    return Remap(t.IsValueType ? RuntimeHelpers.GetObjectValue(value) : s_MemberwiseClone.Invoke(value, null), remap);
            }
        }
        /// <summary>Remaps the Entity fields of a boxed struct or an object in place, and returns it.</summary>
        internal static object Remap(object boxed, Func<Entity, Entity> remap)
        {
            foreach (var f in EntityFields(boxed.GetType())) f.SetValue(boxed, remap((Entity)f.GetValue(boxed)));
            return boxed;
        }
    }
}

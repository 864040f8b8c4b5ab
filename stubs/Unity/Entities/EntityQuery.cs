// Stand-in for Unity.Entities' queries: EntityQueryDesc, EntityQueryOptions, EntityQueryBuilder and
// EntityQuery (matched against the world's entities each time it is asked; disabled and prefab
// entities are left out unless the query names Disabled/Prefab or its options include them).
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using Unity.Jobs;

namespace Unity.Entities
{
    [Flags]
    public enum EntityQueryOptions { Default = 0, IncludePrefab = 1, IncludeDisabledEntities = 2 }

    public class EntityQueryDesc
    {
        public ComponentType[] All = Array.Empty<ComponentType>();
        public ComponentType[] Any = Array.Empty<ComponentType>();
        public ComponentType[] None = Array.Empty<ComponentType>();
        public EntityQueryOptions Options = EntityQueryOptions.Default;
    }

    public struct EntityQueryBuilder
    {
        readonly EntityQueryDesc m_Desc;
        /// <summary>
        /// The allocator argument is ignored here; in Unity the builder allocates its storage from
        /// it and must be disposed after use.
        /// </summary>
        public EntityQueryBuilder(Allocator allocator) => m_Desc = new EntityQueryDesc();
        EntityQueryBuilder With(ref ComponentType[] set, params Type[] types)
        {
            set = set.Concat(types.Select(t => (ComponentType)t)).ToArray();
            return this;
        }
        public EntityQueryBuilder WithAll<T1>() => With(ref m_Desc.All, typeof(T1));
        public EntityQueryBuilder WithAll<T1, T2>() => With(ref m_Desc.All, typeof(T1), typeof(T2));
        public EntityQueryBuilder WithAll<T1, T2, T3>() => With(ref m_Desc.All, typeof(T1), typeof(T2), typeof(T3));
        public EntityQueryBuilder WithNone<T1>() => With(ref m_Desc.None, typeof(T1));
        public EntityQueryBuilder WithNone<T1, T2>() => With(ref m_Desc.None, typeof(T1), typeof(T2));
        public EntityQuery Build(ref SystemState systemState) => systemState.GetEntityQuery(m_Desc);
    }

    /// <summary>A handle to a query of one world; copies share it.</summary>
    public struct EntityQuery
    {
        readonly EntityManager m_Manager;
        readonly Type[] m_All, m_Any, m_None;
        readonly bool m_IncludeDisabled, m_IncludePrefab;

        internal EntityQuery(EntityManager manager, EntityQueryDesc desc)
        {
            m_Manager = manager;
            Type[] Types(ComponentType[] set) => (set ?? Array.Empty<ComponentType>()).Select(c => c.m_Type).Distinct().ToArray();
            Type[] all = Types(desc.All), any = Types(desc.Any);
            m_All = all; m_Any = any; m_None = Types(desc.None);
            bool Named(Type t) => all.Contains(t) || any.Contains(t);
            m_IncludeDisabled = (desc.Options & EntityQueryOptions.IncludeDisabledEntities) != 0 || Named(typeof(Disabled));
            m_IncludePrefab = (desc.Options & EntityQueryOptions.IncludePrefab) != 0 || Named(typeof(Prefab));
        }

        EntityManager Manager => m_Manager ?? throw new InvalidOperationException("The EntityQuery was not created.");

        internal bool Matches(EntityManager.Record r)
        {
            var c = r.Components;
            if (!m_IncludeDisabled && c.ContainsKey(typeof(Disabled))) return false;
            if (!m_IncludePrefab && c.ContainsKey(typeof(Prefab))) return false;
            foreach (var t in m_All) if (!c.ContainsKey(t)) return false;
            foreach (var t in m_None) if (c.ContainsKey(t)) return false;
            if (m_Any.Length == 0) return true;
            foreach (var t in m_Any) if (c.ContainsKey(t)) return true;
            return false;
        }
        /// <summary>The matching entities now, in index order (at most max of them).</summary>
        internal List<Entity> Match(int max = int.MaxValue)
        {
            var em = Manager;
            em.Check();
            var records = em.m_Records;
            var result = new List<Entity>();
            // Few candidates: walk the entities that have the rarest required type.
            HashSet<int> rarest = null;
            foreach (var t in m_All)
            {
                var set = em.WithType(t);
                if (set == null || set.Count == 0) return result;
                if (rarest == null || set.Count < rarest.Count) rarest = set;
            }
            if (rarest != null && rarest.Count * 4 < records.Count)
            {
                var indexes = new List<int>(rarest);
                indexes.Sort();
                foreach (var i in indexes)
                    if (Matches(records[i]) && Add(result, i, records[i], max)) break;
            }
            else
                for (int i = 0; i < records.Count; i++)
                    if (records[i].Alive && Matches(records[i]) && Add(result, i, records[i], max)) break;
            return result;
        }
        static bool Add(List<Entity> result, int index, EntityManager.Record r, int max)
        {
            result.Add(new Entity { Index = index, Version = r.Version });
            return result.Count >= max;
        }
        internal EntityManager EntityManager => Manager;

        public int CalculateEntityCount() => Match().Count;
        public bool IsEmpty => Match(1).Count == 0;
        /// <summary>
        /// The array lists entities in index order here, as Match sorts them; Unity fills it chunk
        /// by chunk, so its order follows archetype and chunk layout rather than entity index.
        /// </summary>
        public NativeArray<Entity> ToEntityArray(Allocator allocator) => new NativeArray<Entity>(Match().ToArray(), allocator);
        /// <summary>
        /// Always returns a default, already complete handle here; in Unity it returns the handle
        /// of the scheduled jobs that write the query's component types.
        /// </summary>
        public JobHandle GetDependency() => default;

        /// <summary>The one matching entity; throws unless exactly one matches.</summary>
        public Entity GetSingletonEntity() => Singleton("GetSingletonEntity()");
        public T GetSingleton<T>() where T : struct, IComponentData => (T)Manager.GetBoxed(Singleton($"GetSingleton<{typeof(T).Name}>()"), typeof(T));
        public void SetSingleton<T>(T value) where T : struct, IComponentData => Manager.SetBoxed(Singleton($"SetSingleton<{typeof(T).Name}>()"), typeof(T), value, false);
        Entity Singleton(string call)
        {
            var all = Match(2);
            if (all.Count != 1)
                throw new InvalidOperationException($"{call} requires that exactly one entity exists that matches this query, but there are {(all.Count == 0 ? 0 : Match().Count)}.");
            return all[0];
        }
    }
}

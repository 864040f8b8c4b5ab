// Stand-in for Unity.Entities' command buffers: EntityCommandBuffer (commands recorded now and
// played back later against an EntityManager; Instantiate returns a deferred entity that later
// commands may name), its ParallelWriter (commands played back ordered by sort key, then by
// recording order) and BeginSimulationEntityCommandBufferSystem, whose Singleton hands out buffers
// that are played back and disposed at the start of the next simulation update.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;

namespace Unity.Entities
{
    public struct EntityCommandBuffer : IDisposable
    {
        internal sealed class Data
        {
            public readonly List<(int sortKey, Action<EntityManager> command)> Commands = new List<(int, Action<EntityManager>)>();
            /// <summary>The entities made by Instantiate commands at playback, by deferred index.</summary>
            public readonly Dictionary<int, Entity> Created = new Dictionary<int, Entity>();
            public int Deferred;
            public bool Played, Disposed;
            public Entity Map(Entity e) => e.Index < 0 && e.Version == -1
                ? Created.TryGetValue(e.Index, out var real) ? real : throw new InvalidOperationException($"The deferred entity {e} has not been instantiated by this command buffer yet.")
                : e;
        }
        internal Data m_Data;

        public EntityCommandBuffer(Allocator allocator) => m_Data = new Data();
        public bool IsCreated => m_Data != null && !m_Data.Disposed;

        Data Live => m_Data != null && !m_Data.Disposed ? m_Data : throw new InvalidOperationException("The EntityCommandBuffer has been disposed or was never created.");
        const int MainThreadKey = int.MinValue;

        internal void Record(int sortKey, Action<EntityManager, Func<Entity, Entity>> command)
        {
            var d = Live;
            if (d.Played) throw new InvalidOperationException("The EntityCommandBuffer has already been played back; no more commands can be recorded.");
            d.Commands.Add((sortKey, em => command(em, d.Map)));
        }
        internal Entity Instantiate(int sortKey, Entity prefab)
        {
            var d = Live;
            var deferred = new Entity { Index = -(++d.Deferred), Version = -1 };
            Record(sortKey, (em, map) => d.Created[deferred.Index] = em.Instantiate(map(prefab)));
            return deferred;
        }
        /// <summary>A boxed copy of the component with its deferred entities replaced by the real ones.</summary>
        static object Boxed<T>(T value, Func<Entity, Entity> map) => EntityManager.Remap(value, map);

        public Entity Instantiate(Entity e) => Instantiate(MainThreadKey, e);
        public void DestroyEntity(Entity e) => Record(MainThreadKey, (em, map) => em.DestroyEntity(map(e)));
        public void AddComponent<T>(Entity e) => Record(MainThreadKey, (em, map) => em.AddComponent(map(e), typeof(T)));
        public void AddComponent<T>(Entity e, T component) where T : struct, IComponentData =>
            Record(MainThreadKey, (em, map) => em.SetBoxed(map(e), typeof(T), Boxed(component, map), true));
        public void SetComponent<T>(Entity e, T component) where T : struct, IComponentData =>
            Record(MainThreadKey, (em, map) => em.SetBoxed(map(e), typeof(T), Boxed(component, map), false));
        public void RemoveComponent<T>(Entity e) => Record(MainThreadKey, (em, map) => em.RemoveComponent(map(e), typeof(T)));

        /// <summary>Runs the recorded commands against the EntityManager, once: those recorded on the
        /// main thread first, then the parallel writers' by sort key, each in recording order.</summary>
        public void Playback(EntityManager entityManager)
        {
            var d = Live;
            if (d.Played) throw new InvalidOperationException("The EntityCommandBuffer has already been played back.");
            d.Played = true;
            foreach (var (_, command) in d.Commands.Select((c, i) => (c, i)).OrderBy(x => x.c.sortKey).ThenBy(x => x.i).Select(x => x.c))
                command(entityManager);
        }

        public void Dispose()
        {
            if (m_Data != null) m_Data.Disposed = true;
        }

        public ParallelWriter AsParallelWriter() => new ParallelWriter { m_Buffer = this };

        /// <summary>Records commands from jobs; the sort key orders playback.</summary>
        public struct ParallelWriter
        {
            internal EntityCommandBuffer m_Buffer;
            public Entity Instantiate(int sortKey, Entity prefab) => m_Buffer.Instantiate(sortKey, prefab);
            public void DestroyEntity(int sortKey, Entity e) => m_Buffer.Record(sortKey, (em, map) => em.DestroyEntity(map(e)));
            public void AddComponent<T>(int sortKey, Entity e) => m_Buffer.Record(sortKey, (em, map) => em.AddComponent(map(e), typeof(T)));
            public void AddComponent<T>(int sortKey, Entity e, T component) where T : struct, IComponentData =>
                m_Buffer.Record(sortKey, (em, map) => em.SetBoxed(map(e), typeof(T), Boxed(component, map), true));
            public void SetComponent<T>(int sortKey, Entity e, T component) where T : struct, IComponentData =>
                m_Buffer.Record(sortKey, (em, map) => em.SetBoxed(map(e), typeof(T), Boxed(component, map), false));
            public void RemoveComponent<T>(int sortKey, Entity e) => m_Buffer.Record(sortKey, (em, map) => em.RemoveComponent(map(e), typeof(T)));
        }
    }

    /// <summary>Plays back, at the start of each simulation update, the command buffers handed out
    /// by its Singleton since the last one, in the order they were made, then disposes them.</summary>
    public class BeginSimulationEntityCommandBufferSystem : SystemBase
    {
        readonly List<EntityCommandBuffer> m_Pending = new List<EntityCommandBuffer>();

        /// <summary>The singleton component through which systems get command buffers.</summary>
        public struct Singleton : IComponentData
        {
            internal List<EntityCommandBuffer> m_Pending;
            public EntityCommandBuffer CreateCommandBuffer(WorldUnmanaged world)
            {
                var ecb = new EntityCommandBuffer(Allocator.TempJob);
                m_Pending.Add(ecb);
                return ecb;
            }
        }

        protected override void OnCreate()
        {
            var e = EntityManager.CreateEntity();
            EntityManager.AddComponentData(e, new Singleton { m_Pending = m_Pending });
        }
        protected override void OnUpdate()
        {
            var batch = m_Pending.ToArray();
            m_Pending.Clear();
            foreach (var ecb in batch)
            {
                try { if (ecb.IsCreated) ecb.Playback(EntityManager); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); }
                finally { ecb.Dispose(); }
            }
        }
    }
}

// Stand-in for Unity.Transforms: LocalTransform (position, rotation, uniform scale), LocalToWorld,
// Parent and the Child buffer, and the transform system the default world runs at the start of
// each simulation update: it rebuilds each parent's Child buffer from the Parent components and
// computes LocalToWorld from LocalTransform down the hierarchy, for entities that are neither
// disabled nor prefabs (a root's only when its LocalTransform was written since, so a LocalToWorld
// written directly stays until then; children's every update).
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Entities;
using Unity.Mathematics;

namespace Unity.Transforms
{
    public struct LocalTransform : IComponentData
    {
        public float3 Position;
        public float Scale;
        public quaternion Rotation;
        public static LocalTransform FromPositionRotationScale(float3 position, quaternion rotation, float scale) =>
            new LocalTransform { Position = position, Rotation = rotation, Scale = scale };
        internal float4x4 ToMatrix() => math.TRS(Position, Rotation, Scale);
    }

    public struct LocalToWorld : IComponentData
    {
        public float4x4 Value;
        public float3 Position => new float3(Value.c3.x, Value.c3.y, Value.c3.z);
    }

    public struct Parent : IComponentData { public Entity Value; }
    public struct Child : IBufferElementData { public Entity Value; }

    internal sealed class TransformSystem : SystemBase
    {
        readonly Dictionary<int, float4x4> m_Done = new Dictionary<int, float4x4>();
        /// <summary>The LocalTransform each root's LocalToWorld was last computed from (component values
        /// are replaced, never changed in place, when written).</summary>
        readonly Dictionary<int, object> m_Seen = new Dictionary<int, object>();

        protected override void OnUpdate()
        {
            var em = EntityManager;
            var records = em.m_Records;

            // Child buffers follow the Parent components (disabled children included).
            var children = new Dictionary<int, List<Child>>();
            var withParent = em.WithType(typeof(Parent));
            if (withParent != null)
                foreach (var i in withParent.OrderBy(i => i))
                {
                    var r = records[i];
                    if (r.Components.ContainsKey(typeof(Prefab))) continue;
                    var parent = ((Parent)r.Components[typeof(Parent)]).Value;
                    if (!em.Exists(parent)) continue;
                    if (!children.TryGetValue(parent.Index, out var list)) children[parent.Index] = list = new List<Child>();
                    list.Add(new Child { Value = new Entity { Index = i, Version = r.Version } });
                }
            if (em.WithType(typeof(Child)) is HashSet<int> stale)
                foreach (var i in stale.ToList()) if (!children.ContainsKey(i)) em.Drop(i, records[i], typeof(Child));
            foreach (var pair in children) em.Put(pair.Key, records[pair.Key], typeof(Child), pair.Value);

            // LocalToWorld = parent's LocalToWorld * LocalTransform.
            m_Done.Clear();
            if (em.WithType(typeof(LocalToWorld)) is HashSet<int> targets)
                foreach (var i in targets)
                {
                    var c = records[i].Components;
                    if (c.ContainsKey(typeof(Disabled)) || c.ContainsKey(typeof(Prefab)) || !c.TryGetValue(typeof(LocalTransform), out var lt)) continue;
                    if (!c.ContainsKey(typeof(Parent)))
                    {
                        if (m_Seen.TryGetValue(i, out var seen) && ReferenceEquals(seen, lt)) continue;
                        m_Seen[i] = lt;
                    }
                    c[typeof(LocalToWorld)] = new LocalToWorld { Value = WorldMatrix(records, i, 0) };
                }
        }

        float4x4 WorldMatrix(List<EntityManager.Record> records, int i, int depth)
        {
            var c = records[i].Components;
            if (!c.TryGetValue(typeof(LocalTransform), out var lt))
                return c.TryGetValue(typeof(LocalToWorld), out var l) ? ((LocalToWorld)l).Value : float4x4.identity;
            var m = ((LocalTransform)lt).ToMatrix();
            if (!c.TryGetValue(typeof(Parent), out var p)) return m;
            if (m_Done.TryGetValue(i, out var done)) return done;
            var parent = ((Parent)p).Value;
            if (depth < 64 && EntityManager.Exists(parent)) m = math.mul(WorldMatrix(records, parent.Index, depth + 1), m);
            return m_Done[i] = m;
        }
    }
}

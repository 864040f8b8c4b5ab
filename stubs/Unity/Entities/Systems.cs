// Stand-in for Unity.Entities' systems: ISystem structs (OnCreate/OnUpdate/OnDestroy taking
// ref SystemState, found by name since net48 has no default interface methods), SystemState,
// SystemHandle, SystemBase, ComponentSystemGroup (updates its list of systems in order),
// SimulationSystemGroup, UpdateInGroup, SystemAPI and the world's time. A system updates when it
// is enabled and every query it requires matches something; an exception in a system is logged
// and the group goes on, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Jobs;

namespace Unity.Entities
{
    /// <summary>An unmanaged system: a struct with any of OnCreate, OnUpdate and OnDestroy (ref SystemState).</summary>
    public interface ISystem { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class UpdateInGroupAttribute : Attribute
    {
        public Type GroupType { get; }
        public UpdateInGroupAttribute(Type groupType) => GroupType = groupType;
    }

    public struct TimeData
    {
        public double ElapsedTime;
        public float DeltaTime;
        public TimeData(double elapsedTime, float deltaTime) { ElapsedTime = elapsedTime; DeltaTime = deltaTime; }
    }

    public struct WorldUnmanaged
    {
        internal readonly World m_World;
        internal WorldUnmanaged(World world) => m_World = world;
        public TimeData Time => m_World.Time;
        public bool IsCreated => m_World != null && m_World.IsCreated;
    }

    public struct SystemHandle : IEquatable<SystemHandle>
    {
        internal readonly SystemState m_State;
        internal SystemHandle(SystemState state) => m_State = state;
        public bool Equals(SystemHandle other) => m_State == other.m_State;
        public override bool Equals(object obj) => obj is SystemHandle h && Equals(h);
        public override int GetHashCode() => m_State?.GetHashCode() ?? 0;
        public static bool operator ==(SystemHandle a, SystemHandle b) => a.Equals(b);
        public static bool operator !=(SystemHandle a, SystemHandle b) => !a.Equals(b);
    }

    /// <summary>One system's place in its world: the system (a boxed ISystem struct or a
    /// ComponentSystemBase), its enabled flag, required queries and job dependency.</summary>
    public sealed class SystemState
    {
        internal readonly World m_World;
        internal readonly Type m_Type;
        internal object m_System;
        readonly List<EntityQuery> m_Required = new List<EntityQuery>();
        internal SystemState(World world, Type type) { m_World = world; m_Type = type; }

        public bool Enabled { get; set; } = true;
        public JobHandle Dependency { get; set; }
        public WorldUnmanaged WorldUnmanaged => new WorldUnmanaged(m_World);
        public EntityManager EntityManager => m_World.EntityManager;
        public SystemHandle SystemHandle => new SystemHandle(this);

        /// <summary>The system updates only while some entity has T (and is not disabled).</summary>
        public void RequireForUpdate<T>() => m_Required.Add(GetEntityQuery(typeof(T)));
        public EntityQuery GetEntityQuery(params ComponentType[] componentTypes) => GetEntityQuery(new EntityQueryDesc { All = componentTypes });
        public EntityQuery GetEntityQuery(EntityQueryDesc queryDesc) => new EntityQuery(EntityManager, queryDesc);
        public ComponentLookup<T> GetComponentLookup<T>(bool isReadOnly = false) where T : struct, IComponentData => new ComponentLookup<T>(EntityManager, isReadOnly);
        public BufferLookup<T> GetBufferLookup<T>(bool isReadOnly = false) where T : struct, IBufferElementData => new BufferLookup<T>(EntityManager, isReadOnly);

        internal bool ShouldRun => Enabled && m_Required.All(q => !q.IsEmpty);

        // ---- driving the system ----
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static MethodInfo Method(Type t, string name)
        {
            if (!s_Methods.TryGetValue((t, name), out var m))
                s_Methods[(t, name)] = m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(SystemState).MakeByRefType() }, null);
            return m;
        }
        void Call(string name, Action managed)
        {
            var previous = World.s_Executing;
            World.s_Executing = m_World;
            try
            {
                if (m_System is ComponentSystemBase sys) managed();
                else Method(m_Type, name)?.Invoke(m_System, new object[] { this });
            }
            catch (Exception e) { UnityEngine.Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
            finally { World.s_Executing = previous; }
        }
        internal void Create()
        {
            if (typeof(ComponentSystemBase).IsAssignableFrom(m_Type))
            {
                var sys = (ComponentSystemBase)Activator.CreateInstance(m_Type, true);
                sys.m_State = this;
                m_System = sys;
                Call(null, sys.InternalCreate);
            }
            else
            {
                m_System = Activator.CreateInstance(m_Type);
                Call("OnCreate", null);
            }
        }
        /// <summary>Updates the system if it should run.</summary>
        internal void Update()
        {
            if (!m_World.IsCreated || !ShouldRun) return;
            Call("OnUpdate", () => ((ComponentSystemBase)m_System).InternalUpdate());
        }
        internal void Destroy() => Call("OnDestroy", () => ((ComponentSystemBase)m_System).InternalDestroy());
    }

    /// <summary>A managed system.</summary>
    public abstract class ComponentSystemBase
    {
        internal SystemState m_State;
        public World World => m_State.m_World;
        public EntityManager EntityManager => m_State.EntityManager;
        public bool Enabled { get => m_State.Enabled; set => m_State.Enabled = value; }
        public SystemHandle SystemHandle => m_State.SystemHandle;
        protected virtual void OnCreate() { }
        protected virtual void OnDestroy() { }
        protected abstract void OnUpdate();
        protected void RequireForUpdate<T>() => m_State.RequireForUpdate<T>();
        protected EntityQuery GetEntityQuery(params ComponentType[] componentTypes) => m_State.GetEntityQuery(componentTypes);
        internal void InternalCreate() => OnCreate();
        internal void InternalUpdate() => OnUpdate();
        internal void InternalDestroy() => OnDestroy();
    }

    public abstract class SystemBase : ComponentSystemBase
    {
        protected JobHandle Dependency { get => m_State.Dependency; set => m_State.Dependency = value; }
    }

    /// <summary>A system that updates a list of systems, in the order they were added.</summary>
    public abstract class ComponentSystemGroup : SystemBase
    {
        readonly List<SystemHandle> m_Systems = new List<SystemHandle>();
        protected override void OnCreate() { }
        protected override void OnDestroy() { }
        protected override void OnUpdate()
        {
            foreach (var h in m_Systems.ToArray()) h.m_State.Update();
        }
        /// <summary>Adds a system of this group's world; adding one already in the list does nothing.</summary>
        public void AddSystemToUpdateList(SystemHandle sysHandle)
        {
            if (sysHandle.m_State == null || sysHandle.m_State == m_State || m_Systems.Contains(sysHandle)) return;
            if (sysHandle.m_State.m_World != World) throw new ArgumentException("The system belongs to another world.");
            m_Systems.Add(sysHandle);
        }
        public void AddSystemToUpdateList(ComponentSystemBase sys) => AddSystemToUpdateList(sys.SystemHandle);
        internal IReadOnlyList<SystemHandle> Systems => m_Systems;
    }

    /// <summary>The default world's main group, updated once per frame: command buffers of the
    /// last frame are played back first, then transforms are brought up to date, then the other
    /// systems run.</summary>
    public class SimulationSystemGroup : ComponentSystemGroup { }

    /// <summary>Calls made inside a system, against the world that runs it (the default world outside one).</summary>
    public static class SystemAPI
    {
        static World Current => World.s_Executing ?? World.DefaultGameObjectInjectionWorld ?? throw new InvalidOperationException("No world is running a system, and there is no default world.");
        static EntityQuery Query<T>() => Current.EntityManager.CreateEntityQuery(typeof(T));
        /// <summary>The value of the one T component; throws unless exactly one entity has it.</summary>
        public static T GetSingleton<T>() where T : struct, IComponentData => Query<T>().GetSingleton<T>();
        public static void SetSingleton<T>(T value) where T : struct, IComponentData => Query<T>().SetSingleton(value);
        public static bool HasSingleton<T>() => Query<T>().CalculateEntityCount() == 1;
    }
}

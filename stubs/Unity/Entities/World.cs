// Stand-in for Unity.Entities' worlds: World (its entities, systems and time) and
// DefaultWorldInitialization, which makes the default world the game objects use, creates every
// system of the loaded project assemblies in its group (SimulationSystemGroup unless
// [UpdateInGroup] says otherwise) and updates it once per frame from the player loop
// (PlayerLoopRunner.Updating). The world is disposed and made again on logout.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Transforms;
using UnityEngine;

namespace Unity.Entities
{
    public class World : IDisposable
    {
        public static World DefaultGameObjectInjectionWorld { get; set; }
        /// <summary>The world whose system is running now (SystemAPI calls go to it).</summary>
        internal static World s_Executing;

        public string Name { get; }
        public bool IsCreated { get; private set; } = true;
        public EntityManager EntityManager { get; }
        public TimeData Time { get; internal set; }

        readonly List<SystemState> m_Systems = new List<SystemState>();
        readonly List<SystemState> m_RootGroups = new List<SystemState>();
        bool m_InPlayerLoop;

        public World(string name)
        {
            Name = name;
            EntityManager = new EntityManager(this);
        }

        /// <summary>The world's system of this type, created (OnCreate run) if it has none yet.</summary>
        public SystemHandle GetOrCreateSystem<T>() where T : struct, ISystem => GetOrCreateSystem(typeof(T)).SystemHandle;
        internal SystemState GetOrCreateSystem(Type type)
        {
            CheckCreated();
            var state = m_Systems.FirstOrDefault(s => s.m_Type == type);
            if (state != null) return state;
            state = new SystemState(this, type);
            m_Systems.Add(state);
            state.Create();
            return state;
        }
        internal ComponentSystemGroup GetOrCreateGroup(Type type) => (ComponentSystemGroup)GetOrCreateSystem(type).m_System;

        /// <summary>Updates the world's top-level groups once, with the frame's time.</summary>
        public void Update()
        {
            if (!IsCreated) return;
            Time = new TimeData(UnityEngine.Time.time, UnityEngine.Time.deltaTime);
            foreach (var group in m_RootGroups.ToArray()) group.Update();
        }

        /// <summary>Makes the SimulationSystemGroup with its built-in systems, and updates the world every frame.</summary>
        internal void AddDefaultGroupsAndPlayerLoop()
        {
            var simulation = GetOrCreateGroup(typeof(SimulationSystemGroup));
            simulation.AddSystemToUpdateList(GetOrCreateSystem(typeof(BeginSimulationEntityCommandBufferSystem)).SystemHandle);
            simulation.AddSystemToUpdateList(GetOrCreateSystem(typeof(TransformSystem)).SystemHandle);
            m_RootGroups.Add(simulation.m_State);
            PlayerLoopRunner.Updating += Update;
            m_InPlayerLoop = true;
        }

        /// <summary>Destroys the systems (OnDestroy, last created first) and the entities.</summary>
        public void Dispose()
        {
            if (!IsCreated) return;
            if (m_InPlayerLoop) PlayerLoopRunner.Updating -= Update;
            for (int i = m_Systems.Count - 1; i >= 0; i--) m_Systems[i].Destroy();
            m_Systems.Clear();
            m_RootGroups.Clear();
            IsCreated = false;
            EntityManager.m_Records.Clear();
            EntityManager.m_ByType.Clear();
            if (DefaultGameObjectInjectionWorld == this)
                DefaultGameObjectInjectionWorld = null;
        }

        void CheckCreated()
        {
            if (!IsCreated) throw new InvalidOperationException($"The world \"{Name}\" has been disposed.");
        }

        public override string ToString() => Name;
    }

    public static class DefaultWorldInitialization
    {
        /// <summary>Raised with the new default world once its systems exist (the baking stand-in listens).</summary>
        internal static event Action<World> DefaultWorldInitialized;

        /// <summary>
        /// Makes the default world, as the player does at its start: every non-abstract ISystem struct and
        /// ComponentSystemBase class of the loaded assemblies that use the stand-ins is created (by
        /// full name order) and added to its group; the world is then updated once per frame.
        /// </summary>
        public static World Initialize(string defaultWorldName, bool editorWorld = false)
        {
            var world = new World(defaultWorldName);
            World.DefaultGameObjectInjectionWorld = world;
            world.AddDefaultGroupsAndPlayerLoop();
            var created = SystemTypes().Select(t => (type: t, state: world.GetOrCreateSystem(t))).ToList();
            foreach (var (type, state) in created)
            {
                var groupType = type.GetCustomAttribute<UpdateInGroupAttribute>()?.GroupType ?? typeof(SimulationSystemGroup);
                if (!typeof(ComponentSystemGroup).IsAssignableFrom(groupType) || groupType.IsAbstract)
                {
                    Debug.LogError($"{type.FullName}: [UpdateInGroup({groupType.Name})] does not name a system group.");
                    continue;
                }
                world.GetOrCreateGroup(groupType).AddSystemToUpdateList(state.SystemHandle);
            }
            DefaultWorldInitialized?.Invoke(world);
            return world;
        }

        static IEnumerable<Type> SystemTypes()
        {
            var stand_ins = typeof(World).Assembly;
            return ProjectAssemblies(stand_ins)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => !t.IsAbstract && !t.ContainsGenericParameters
                            && (t.IsValueType && typeof(ISystem).IsAssignableFrom(t) || t.IsClass && typeof(ComponentSystemBase).IsAssignableFrom(t)))
                .OrderBy(t => t.FullName, StringComparer.Ordinal);
        }

        /// <summary>The stand-ins and the assemblies that reference them: those loaded, and those they
        /// reference (the project assembly may not be loaded yet when the start makes the world).</summary>
        static IEnumerable<Assembly> ProjectAssemblies(Assembly standIns)
        {
            var name = standIns.GetName().Name;
            bool UsesStandIns(Assembly a) => !a.IsDynamic && a != standIns && a.GetReferencedAssemblies().Any(r => r.Name == name);
            var found = new List<Assembly> { standIns };
            var seen = new HashSet<string> { standIns.FullName };
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies().Where(UsesStandIns));
            while (queue.Count > 0)
            {
                var a = queue.Dequeue();
                if (!seen.Add(a.FullName)) continue;
                found.Add(a);
                foreach (var r in a.GetReferencedAssemblies())
                {
                    if (seen.Contains(r.FullName) || r.Name == name || r.Name == "mscorlib" || r.Name == "netstandard" || r.Name.StartsWith("System") || r.Name.StartsWith("Microsoft")) continue;
                    Assembly loaded;
                    try { loaded = Assembly.Load(r); } catch (Exception) { continue; }
                    if (UsesStandIns(loaded)) queue.Enqueue(loaded);
                    else seen.Add(loaded.FullName);
                }
            }
            return found;
        }
    }
}

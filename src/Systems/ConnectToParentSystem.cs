/*
 * Propagates the enabled or disabled state of each hierarchy root down to its descendants on every
 * update. A parallel job visits each root, meaning an entity with a Child buffer and no Parent,
 * whether or not it is disabled. It walks the root's descendants depth-first and records Disabled
 * add and remove commands into a buffer from the BeginSimulation command buffer system, so the
 * changes take effect only when that buffer plays back. A disabled descendant that also has
 * KeepDisabled stays disabled, and its whole subtree is disabled with it.
 */
using Unity.Entities;
namespace Systems
{
    [UpdateInGroup(typeof(SystemGroup))]
    [Unity.Burst.BurstCompile]
    public partial struct ConnectToParentSystem
      : ISystem
    {
        [Unity.Collections.ReadOnly] private ComponentLookup<Unity.Entities.Disabled> _disabledAccessor;
        [Unity.Collections.ReadOnly] private ComponentLookup<Components.KeepDisabled> _keepDisabledAccessor;
        [Unity.Collections.ReadOnly] private BufferLookup<Unity.Transforms.Child> _childsAccessor;
        private EntityQuery _queryWithoutParent;
        public void OnCreate(ref global::Unity.Entities.SystemState state)
        {
            _disabledAccessor = state.GetComponentLookup<Unity.Entities.Disabled>(true);
            _keepDisabledAccessor = state.GetComponentLookup<Components.KeepDisabled>(true);
            _childsAccessor = state.GetBufferLookup<Unity.Transforms.Child>(true);
            // IncludeDisabledEntities matters here: without it a disabled root would be skipped,
            // and its descendants would never be disabled to match it.
            _queryWithoutParent = state.GetEntityQuery(new Unity.Entities.EntityQueryDesc() { All = new Unity.Entities.ComponentType[] { Unity.Entities.ComponentType.ReadOnly<Unity.Transforms.Child>() }, None = new Unity.Entities.ComponentType[] { Unity.Entities.ComponentType.ReadOnly<Unity.Transforms.Parent>() }, Options = Unity.Entities.EntityQueryOptions.IncludeDisabledEntities });
        }
        public void OnUpdate(ref global::Unity.Entities.SystemState state)
        {
            // The lookups cached in OnCreate must be refreshed on each update before the job reads
            // them.
            this._disabledAccessor.Update(ref state);
            this._keepDisabledAccessor.Update(ref state);
            this._childsAccessor.Update(ref state);
            state.Dependency = new ConnectingJob()
            {
                ecb = GetEntityCommandBuffer(ref state),
                disabledAccessor = _disabledAccessor,
                keepDisabledSelfAccessor = _keepDisabledAccessor,
                childsAccessor = _childsAccessor,
            }
            .ScheduleParallel(_queryWithoutParent, state.Dependency);
        }
        [Unity.Burst.BurstCompile]
        public partial struct ConnectingJob
          : IJobEntity
        {
            public Unity.Entities.EntityCommandBuffer.ParallelWriter ecb;
            [Unity.Collections.ReadOnly] public ComponentLookup<Unity.Entities.Disabled> disabledAccessor;
            [Unity.Collections.ReadOnly] public ComponentLookup<Components.KeepDisabled> keepDisabledSelfAccessor;
            [Unity.Collections.ReadOnly] public BufferLookup<Unity.Transforms.Child> childsAccessor;
            public void Execute(in Unity.Entities.Entity entity)
            {
                // The root itself is never changed. If it is active, the inner check finds no
                // Disabled component. If it is disabled, the add is skipped because Disabled is
                // already present. Its state only decides which way its descendants are pushed.
                bool requireToKeepActive = !disabledAccessor.HasComponent(entity);
                SetChildren(in entity, requireToKeepActive);
            }
            void SetChildren(in Unity.Entities.Entity entity, bool requireToKeepActive)
            {
                // Example under an active root: a disabled child without KeepDisabled has Disabled
                // removed, and its children stay active. A disabled child with KeepDisabled keeps
                // Disabled and passes false down, so an enabled grandchild gets Disabled added.
                bool keepChildrenActive = requireToKeepActive;
                if (requireToKeepActive)
                {
                    if (disabledAccessor.HasComponent(entity))
                    {
                        if (keepDisabledSelfAccessor.HasComponent(entity))
                        {
                            keepChildrenActive = false;
                        }
                        else
                        {
                            ecb.RemoveComponent<Unity.Entities.Disabled>(0, entity);
                        }
                    }
                }
                else
                {
                    if (disabledAccessor.HasComponent(entity) == false)
                    {
                        // The add is skipped when Disabled is already present, so no redundant
                        // command is recorded.
                        ecb.AddComponent<Unity.Entities.Disabled>(0, entity);
                    }
                }
                // Recursion depth equals hierarchy depth, and an entity without a Child buffer
                // ends its branch.
                if (childsAccessor.HasBuffer(entity))
                {
                    var childsValues = childsAccessor[entity];
                    foreach (var child in childsValues)
                    {
                        SetChildren(in child.Value, keepChildrenActive);
                    }
                }
            }
        }
        readonly Unity.Entities.EntityCommandBuffer.ParallelWriter GetEntityCommandBuffer(ref Unity.Entities.SystemState state)
        {
            // Buffers from this singleton are played back by that system, so the job only records
            // commands and never changes entities directly.
            Unity.Entities.BeginSimulationEntityCommandBufferSystem.Singleton singleton = SystemAPI.GetSingleton<Unity.Entities.BeginSimulationEntityCommandBufferSystem.Singleton>();
            Unity.Entities.EntityCommandBuffer ecb = singleton.CreateCommandBuffer(state.WorldUnmanaged);
            return ecb.AsParallelWriter();
        }
    }
}

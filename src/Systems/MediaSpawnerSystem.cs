/*
 * Spawns a pool of disabled media entities once, as soon as a MediaSpawner singleton exists. The
 * update turns the system off and then schedules a parallel-for that instantiates the spawner's
 * prefab count times. Each copy is tagged with Media and Disabled through a BeginSimulation
 * command buffer, so the entities appear only when that buffer plays back.
 */
using Unity.Entities;
using Unity.Jobs;
namespace Systems
{
    [UpdateInGroup(typeof(SystemGroup))]
    [Unity.Burst.BurstCompile]
    public partial struct MediaSpawnerSystem
      : ISystem
    {
        [Unity.Collections.GenerateTestsForBurstCompatibility]
        public struct SpawnJob
          : IJobParallelFor
        {
            public Unity.Entities.EntityCommandBuffer.ParallelWriter ecb;
            [Unity.Collections.ReadOnly] public BufferLookup<Unity.Entities.LinkedEntityGroup> linkedEntityGroupAccessor;
            public Unity.Entities.Entity mediaPrototype;
            public int count;
            public void Execute(int index)
            {
                // The loop index doubles as the sort key, so each instance gets its own key and
                // playback order is deterministic.
                var instance = ecb.Instantiate(index, mediaPrototype);
                ecb.AddComponent<Components.Tags.Media>(index, instance);
                ecb.AddComponent<Unity.Entities.Disabled>(index, instance);
            }
        }
        public readonly void OnCreate(ref global::Unity.Entities.SystemState state)
        {
            // Without a MediaSpawner singleton the update never runs, so the GetSingleton call in
            // OnUpdate always finds one.
            state.RequireForUpdate<Components.MediaSpawner>();
        }
        [Unity.Burst.BurstCompile]
        public void OnUpdate(ref global::Unity.Entities.SystemState state)
        {
            // Disabling first makes this a one-shot system that never updates again.
            state.Enabled = false;
            var prototype = SystemAPI.GetSingleton<Components.MediaSpawner>();
            var ecb = this.GetEntityCommandBuffer(ref state);
            var handle = new SpawnJob()
            {
                ecb = ecb,
                linkedEntityGroupAccessor = state.GetBufferLookup<Unity.Entities.LinkedEntityGroup>(true),
                mediaPrototype = prototype.prefab,
                count = prototype.count,
            }
            .Schedule(prototype.count, 128, state.Dependency);
            // Completing here ensures the job has finished recording before this update returns.
            handle.Complete();
            state.Dependency = handle;
        }
        readonly Unity.Entities.EntityCommandBuffer.ParallelWriter GetEntityCommandBuffer(ref Unity.Entities.SystemState state)
        {
            Unity.Entities.BeginSimulationEntityCommandBufferSystem.Singleton singleton = SystemAPI.GetSingleton<Unity.Entities.BeginSimulationEntityCommandBufferSystem.Singleton>();
            Unity.Entities.EntityCommandBuffer ecb = singleton.CreateCommandBuffer(state.WorldUnmanaged);
            return ecb.AsParallelWriter();
        }
    }
}

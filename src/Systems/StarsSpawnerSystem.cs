/*
 * Spawns star entities in batches of 20 per update around a centre point until the StarsSpawner
 * count is reached, then turns itself off. Each star gets a random position and scale, and some
 * also get movement settings. All changes go through a BeginSimulation command buffer, so stars
 * appear when it plays back. The first 30 stars are created disabled. Both counters live in the
 * system struct and persist across updates.
 */
using Unity.Entities;
using Unity.Jobs;
namespace Systems
{
    [UpdateInGroup(typeof(SystemGroup))]
    [Unity.Burst.BurstCompile]
    public partial struct StarsSpawnerSystem
      : ISystem
    {
        int _count;
        int _reservedStarsCount;
        public void OnCreate(ref global::Unity.Entities.SystemState state)
        {
            state.RequireForUpdate<Components.StarsSpawner>();
            this._reservedStarsCount = 0;
        }
        [Unity.Burst.BurstCompile]
        public void OnUpdate(ref global::Unity.Entities.SystemState state)
        {
            var spawner = SystemAPI.GetSingleton<Components.StarsSpawner>();
            // The limit is checked only once per batch, so the total rounds up to a multiple of
            // 20: a count of 30 yields 40 stars.
            if (this._count >= spawner.count)
            {
                state.Enabled = false;
                return;
            }
            var ecb = this.GetEntityCommandBuffer(ref state);
            // Seeding with the frame count gives each batch a different sequence.
            var rnd = new Unity.Mathematics.Random((uint)UnityEngine.Time.frameCount);
            for (int i = 0; i < 20; i++)
            {
                var posHorizontal = rnd.NextFloat3Direction();
                // The direction is a unit vector, so the distance from the centre falls between
                // 500 and envairementRadius.
                posHorizontal *= rnd.NextFloat(500, spawner.envairementRadius);
                Unity.Mathematics.float3 pos = spawner.spawningAreaCentrePos + posHorizontal;
                // _count serves as the sort key, so each star's commands get their own key.
                var start = ecb.Instantiate(this._count, spawner.prefab);
                float scale = rnd.NextFloat(1, 3);
                ecb.SetComponent(_count, start, global::Unity.Transforms.LocalTransform.FromPositionRotationScale(pos, Unity.Mathematics.quaternion.identity, scale));
                ecb.AddComponent(_count, start, new Components.Star());
                // chance falls in [1, 100). Above 70 the star becomes Movable, about 30 percent of
                // stars. Above 98 it also gets factor 100, so a radius of 20–100 becomes
                // 2000–10000 and a speed of 2–10 becomes 200–1000.
                float chance = rnd.NextFloat(1, 100);
                float factor = 1;
                if (chance > 98)
                {
                    factor = 100;
                }
                if (chance > 70)
                {
                    ecb.AddComponent(_count, start, new Components.Movable()
                    {
                        defaultPos = pos,
                        destination = pos,
                        radius = rnd.NextFloat(20, 100) * factor,
                        speed = rnd.NextFloat(2, 10) * factor,
                    });
                }
                // The first 30 stars overall are kept disabled as a reserve, because
                // _reservedStarsCount only ever grows here.
                if (this._reservedStarsCount < 30)
                {
                    ecb.AddComponent(_count, start, new Unity.Entities.Disabled());
                    this._reservedStarsCount++;
                }
                this._count++;
            }
        }
        readonly Unity.Entities.EntityCommandBuffer.ParallelWriter GetEntityCommandBuffer(ref Unity.Entities.SystemState state)
        {
            Unity.Entities.BeginSimulationEntityCommandBufferSystem.Singleton singleton = SystemAPI.GetSingleton<Unity.Entities.BeginSimulationEntityCommandBufferSystem.Singleton>();
            Unity.Entities.EntityCommandBuffer ecb = singleton.CreateCommandBuffer(state.WorldUnmanaged);
            return ecb.AsParallelWriter();
        }
    }
}

/*
 * Each update, unless a media swap animation is running, finds enabled stars whose position lies
 * inside the camera's view cone and distance range. It queues a Disabled tag for each of them on
 * the begin-simulation command buffer and raises OnStarTOmediaTransformationNeed once per
 * position. The parallel job is completed at once, so the positions are read back on the main
 * thread in the same update. The tags take effect only when that buffer plays back.
 */
using Components;
using Components.Tags;
using System;
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Jobs;
using Unity.Mathematics;
using Unity.Transforms;

namespace Systems
{
    [UpdateInGroup(typeof(SystemGroup))]
    [BurstCompile]
    public partial struct StarDisablerSystem : ISystem
    {
        [ReadOnly]
        private EntityQuery _starsQuery;

        /// <summary>
        /// Handlers receive the world position of each star just tagged and run on the main thread
        /// after the job has finished.
        /// </summary>
        public static event Action<float3> OnStarTOmediaTransformationNeed;

        public void OnCreate(ref SystemState state)
        {
            // Updates are skipped while no Star entity exists.
            state.RequireForUpdate<Star>();

            // Excluding Disabled stops a star that was already tagged from being reported again
            // once the tag has been applied.
            _starsQuery = new EntityQueryBuilder(Allocator.Temp)
                .WithAll<Star, LocalToWorld>()
                .WithNone<Disabled>()
                .Build(ref state);
        }
        public void OnUpdate(ref SystemState state)
        {
            CameraData camera = SystemAPI.GetSingleton<CameraData>();

            // While the swap animation is active, no star is tagged and no event fires.
            if (camera.isMediasSwapingAnimationActive == true)
            {
                return;
            }
            var ecb = GetEntityCommandBuffer(ref state);
            // The capacity equals the query's entity count, which bounds how many positions
            // AddNoResize can append. math.max keeps the capacity at one or more when no star
            // matches. For example, 500 stars give a capacity of 500.
            NativeList<float3> visibleStarPositions = new NativeList<float3>(math.max(1, _starsQuery.CalculateEntityCount()), Allocator.TempJob);
            
            var job = new StarDisablerJob
            {
                ecb = ecb,
                cameraPosition = camera.position,
                cameraForfardAxis = camera.forward,
                cameraUpAxis = camera.up,
                cameraNearClipping = camera.nearClipping,
                cameraFarClipping = camera.farClipping,
                cameraFieldOfView = camera.fieldOfView,
                visibleStarPositions = visibleStarPositions.AsParallelWriter(),
                index = 0
            };

            JobHandle jobHandle = job.ScheduleParallel(_starsQuery, state.Dependency);
            // The job must finish before the list is read and disposed below.
            jobHandle.Complete();

            // Invoke events after job completes
            for (int i = 0; i < visibleStarPositions.Length; i++)
            {
                float3 pos = visibleStarPositions[i];
                OnStarTOmediaTransformationNeed?.Invoke(pos);
            }
            visibleStarPositions.Dispose();

            state.Dependency = jobHandle;
        }

        private readonly EntityCommandBuffer.ParallelWriter GetEntityCommandBuffer(ref SystemState state)
        {
            BeginSimulationEntityCommandBufferSystem.Singleton ecbSingleton =
                SystemAPI.GetSingleton<BeginSimulationEntityCommandBufferSystem.Singleton>();
            // Commands recorded into this buffer are replayed when
            // BeginSimulationEntityCommandBufferSystem next runs, not during this update.
            EntityCommandBuffer ecb = ecbSingleton.CreateCommandBuffer(state.WorldUnmanaged);
            return ecb.AsParallelWriter();
        }

        [BurstCompile]
        public partial struct StarDisablerJob : IJobEntity
        {
            public EntityCommandBuffer.ParallelWriter ecb;
            public float3 cameraPosition;
            public float3 cameraForfardAxis;
            public float3 cameraUpAxis;
            public float cameraNearClipping;
            public float cameraFarClipping;
            public float cameraFieldOfView;
            public NativeList<float3>.ParallelWriter visibleStarPositions;
            public int index;  

            public void Execute(in Entity entity, in LocalToWorld localToWorld)
            {
                float3 pos = localToWorld.Position;

                if (IsInsideFrustum(pos))
                {
                    ecb.AddComponent<Disabled>(index, entity);
                    visibleStarPositions.AddNoResize(pos);
                }
                index++; 
            }

            private readonly bool IsInsideFrustum(float3 pos)
            {
                float3 dirToTarget = pos - cameraPosition;
                float dist = math.length(dirToTarget);
                // The direction is normalized so that its dot product with the normalized forward
                // axis is the cosine of the angle between them.
                dirToTarget /= dist;

                if (dist < cameraNearClipping || dist > cameraFarClipping)
                    return false;

                // Example: with forward (0,0,1), a star straight ahead gives a dot product of 1
                // and an angle of 0. A star 90 degrees to the side with a field of view of 60
                // gives 90 > 30, so it is rejected.
                float angle = math.degrees(math.acos(math.dot(math.normalize(cameraForfardAxis), dirToTarget)));
                float halfFov = cameraFieldOfView / 2.0f;

                // This is a circular cone test, so the same half field of view applies in every
                // direction around the forward axis.
                return angle < halfFov;
            }
        }
    }
}

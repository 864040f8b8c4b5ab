/*
 * Makes free-floating stars drift, each toward a random point on a sphere around its home
 * position. Each update reads the camera singleton, seeds a fresh job generator from the system's
 * own Random, and runs the job in parallel over enabled movable stars. Stars more than 2000 units
 * from the camera are left still. A star that reaches its target gets a new one. The job is
 * completed before OnUpdate returns, so later systems see the new positions in the same frame.
 */
using Components;
using Components.Tags;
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
    public partial struct StarMovingSystem : ISystem
    {
        [ReadOnly] private EntityQuery _enabledStarsQuery;
        private Random _random;
        public void OnCreate(ref SystemState state)
        {
            // Only stars that have Star, Movable and LocalTransform and are not Disabled drift.
            _enabledStarsQuery = new EntityQueryBuilder(Allocator.Temp)
                .WithAll<Star, Movable, LocalTransform>()
                .WithNone<Disabled>()
                .Build(ref state);

            // Unity.Mathematics.Random needs a non-zero seed. The tick count of the current time
            // is cast to uint.
            _random = new Random((uint) System.DateTime.Now.Ticks);
        }
        
        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            CameraData camData = SystemAPI.GetSingleton<CameraData>();
            StarMovingJob job = new StarMovingJob
            {
                deltaTime = state.WorldUnmanaged.Time.DeltaTime,
                // A new seed from the system's generator each update, so frames differ.
                randomGenerator = Random.CreateFromIndex(_random.NextUInt()),
                camPos = camData.position,
                camForward = camData.forward,
            };
            JobHandle handle = job.ScheduleParallel(_enabledStarsQuery, state.Dependency);
            // Completing here blocks the main thread until every star has moved. The completed
            // handle is then stored as the dependency.
            handle.Complete();
            state.Dependency = handle;
        }  

        
        [BurstCompile]
        public partial struct StarMovingJob : IJobEntity
        {
            /// <summary>
            /// NextFloat3 gives each axis in [0,1). Times 2 minus 1 gives [-1,1), and normalizing
            /// puts the point on the unit sphere. For example, with radius 5 and dir (0.6, 0, 0.8),
            /// the result is defaultPos + (3, 0, 4), always exactly radius away from home.
            /// </summary>
            private float3 GenerateRandomDestination(float3 defaultPos, float radius)
            {
                float3 dir = math.normalize(randomGenerator.NextFloat3() * 2 - 1);
                return defaultPos + (radius * dir);
            }
            public void Execute(ref Movable movable, ref LocalTransform localTransform)
            {
                float3 pos = localTransform.Position;
 
                // Compares squared distance with 2000² to avoid a square root. A star 2500 units
                // away gives 6,250,000 and does not move this frame.
                if (math.pow(pos.x - camPos.x, 2) + math.pow(pos.y - camPos.y, 2) + math.pow(pos.z - camPos.z, 2) > 4000000)
                {
                    return;
                }
                // A squared distance under 0.1 means the star is within about 0.32 units of its
                // target, which counts as arrived.
                if (math.pow(pos.x - movable.destination.x, 2) 
                    + math.pow(pos.y - movable.destination.y, 2) 
                    + math.pow(pos.z - movable.destination.z, 2) < 0.1f)
                {
                    movable.destination = GenerateRandomDestination(movable.defaultPos, movable.radius);
                }
                
                float3 directionToAim = math.normalize(movable.destination - pos);
                // speed is in units per second. With speed 2 and deltaTime 0.02, the star moves
                // 0.04 units along the unit direction.
                float3 newPos = pos + deltaTime * movable.speed * directionToAim;
                // The local transform is moved, so the transform system carries the move to the
                // world matrix; rotation and scale stay as they were.
                localTransform.Position = newPos;
            }

            public float3 camPos;
            public float3 camForward;
            public float deltaTime;
            public Random randomGenerator;
        }        
    }
}

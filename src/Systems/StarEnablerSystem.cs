/*
 * Answers each media-to-star request by taking one disabled star, re-enabling it and placing it at
 * the requested position. The handler is added in OnCreate and removed in OnDestroy. There is no
 * OnUpdate work. When no disabled star exists, the request does nothing.
 */
using Components;
using Components.Tags;
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

namespace Systems
{
    [UpdateInGroup(typeof(SystemGroup))]
    [BurstCompile]
    public partial struct StarEnablerSystem : ISystem
    {
        [ReadOnly]
        private EntityQuery _query;

        public void OnCreate(ref SystemState state)
        {
            _query = state.GetEntityQuery(
                ComponentType.ReadOnly<Star>(),
                ComponentType.ReadOnly<Disabled>(),
                ComponentType.ReadWrite<LocalTransform>());

            MediaManager.OnMediaToStarTransformationNeed += EnableStar;
        }
        /// <summary>
        /// Static, so the handler added in OnCreate is the one OnDestroy removes (an instance
        /// method group would box a new copy of this struct each time), and it queries the default
        /// world, the one in use after a logout replaces it.
        /// </summary>
        private static void EnableStar(float3 pos)
        {
            var entityManager = World.DefaultGameObjectInjectionWorld.EntityManager;
            // A new query is built on every call, against whatever world is the default at that
            // moment.
            var query = entityManager.CreateEntityQuery(
                ComponentType.ReadOnly<Star>(),
                ComponentType.ReadOnly<Disabled>(),
                ComponentType.ReadWrite<LocalTransform>());
            if(query.CalculateEntityCount() > 0)
            {
                using (var entities = query.ToEntityArray(Allocator.Temp))
                {
                    if (entities.Length > 0)
                    {
                        // The first entity in query order is taken, so which disabled star gets
                        // reused is not fixed.
                        Entity starEntity = entities[0];

                        // Once the tag is removed, StarDisablerSystem can pick this star up again
                        // if it lies in the view cone.
                        entityManager.RemoveComponent<Disabled>(starEntity);

                        // LocalTransform is a struct, so the component is read, changed and
                        // written back.
                        var transform = entityManager.GetComponentData<LocalTransform>(starEntity);
                        transform.Position = pos;
                        entityManager.SetComponentData(starEntity, transform);

                        if (entityManager.HasComponent<Movable>(starEntity))
                        {
                            var mov = entityManager.GetComponentData<Movable>(starEntity);
                            // Resetting both defaultPos and destination anchors the star's
                            // movement at the new spot instead of at its old one.
                            mov.defaultPos = pos;
                            mov.destination = pos;
                            entityManager.SetComponentData(starEntity, mov);
                        }
                    }
                }
            }
        }

        public void OnDestroy(ref SystemState state)
        {
            MediaManager.OnMediaToStarTransformationNeed -= EnableStar;
        }
    }
}

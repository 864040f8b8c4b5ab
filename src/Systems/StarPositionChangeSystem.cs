/*
 * Gathers a number of stationary stars into a chosen shape while the alignment data in
 * WorldManager is active, and puts them back when it is not. On the first active frame, Set moves
 * up to count stars. It places them on a sphere surface, at fixed points, or at random inside a
 * box. It records each entity and its original position in two parallel lists. When alignment
 * turns off, Reset writes those positions back and empties the lists. Both run on the main thread
 * through a ComponentLookup, after completing jobs that use the star query.
 */
using Components;
using Components.Tags;
using Unity.Burst;
using Unity.Entities;
using Unity.Jobs;
using Unity.Transforms;
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Systems
{
    [UpdateInGroup(typeof(SystemGroup))]
    [BurstCompile]
    public partial struct StarPositionChangeSystem : ISystem
    {
        private EntityQuery _starsQuery;

        /// <summary>
        /// Main-thread read and write access to LocalTransform by entity. It must be refreshed each
        /// update before use.
        /// </summary>
        private ComponentLookup<LocalTransform> _localTransformsAccessor;

        /// <summary>
        /// Index i in both lists pairs a moved entity with the position it had before Set, so the
        /// lists always grow and clear together.
        /// </summary>
        NativeList<Entity> _selectedEntities;
        NativeList<float3> _originalPositions;

        public void OnCreate(ref SystemState state)
        {
            // Persistent lists survive across frames and must be disposed in OnDestroy.
            _selectedEntities = new NativeList<Entity>(Allocator.Persistent);
            _originalPositions = new NativeList<float3>(Allocator.Persistent);
            WorldManager.OnStarsPositionSetNeed += SetStarsAround;
            WorldManager.OnStarsPositionResetNeed += ResetPositions;
            _starsQuery = new EntityQueryBuilder(Allocator.Temp)
                .WithAll<Star, LocalTransform>()
                .WithNone<Disabled, Movable>()
                .Build(ref state);

            _localTransformsAccessor = state.GetComponentLookup<LocalTransform>();
        }

        public void OnUpdate(ref SystemState state)
        {
            // The lookup goes stale after structural changes, so Update is required each frame
            // before reading or writing through it.
            _localTransformsAccessor.Update(ref state);        

            // Finishes any scheduled jobs touching the star query, so the main-thread writes below
            // do not race them.
            state.Dependency = JobHandle.CombineDependencies(state.Dependency, _starsQuery.GetDependency());
            state.Dependency.Complete();

            // Acts only on a change of state: active with nothing moved triggers Set, inactive
            // with stars moved triggers Reset. Changes to the data while it stays active are not
            // re-applied.
            if (WorldManager.Instance.starsAlignmentData.isActive && _selectedEntities.Length == 0)
            {
                Set(ref state);
            }
            if (!WorldManager.Instance.starsAlignmentData.isActive && _selectedEntities.Length > 0)
            {
                Reset(ref state);
            }
        }

        /// <summary>
        /// Unsubscribes the static handlers and frees the persistent lists. The IsCreated checks
        /// avoid disposing lists that were never allocated.
        /// </summary>
        public void OnDestroy(ref SystemState state)
        {
            WorldManager.OnStarsPositionSetNeed -= SetStarsAround;
            WorldManager.OnStarsPositionResetNeed -= ResetPositions;

            if (_selectedEntities.IsCreated)
                _selectedEntities.Dispose();
            if (_originalPositions.IsCreated)
                _originalPositions.Dispose();
        }

        public static void SetStarsAround(StarsAlignmentData starsAlignmentData)
        {
        }

        public static void ResetPositions()
        {
        }

        private void Set(ref SystemState state)
        {
            // Restores any earlier moves first, so original positions are never overwritten by
            // aligned ones.
            Reset(ref state);
            var entities = _starsQuery.ToEntityArray(Allocator.TempJob);
            // Unity.Mathematics.Random rejects a zero seed. Range(1, int.MaxValue) with an int max
            // is exclusive, so the seed lies in 1 to int.MaxValue−1.
            var random = new Unity.Mathematics.Random((uint)Random.Range(1, int.MaxValue));
            var entityCount = entities.Length;
            // Clamps to the stars available: a request for 50 with 30 stars moves 30. The first
            // count entities in query order are the ones taken.
            var count = math.min(WorldManager.Instance.starsAlignmentData.count, entityCount);

            // Returns early on no stars or a non-positive count. The TempJob array is disposed
            // here too.
            if (entityCount == 0 || WorldManager.Instance.starsAlignmentData.count <= 0)
            {
                entities.Dispose();
                return;
            }

            for (int i = 0; i < count; i++)
            {
                Entity entity = entities[i];

                float3 randomPos = new float3();
                if (_localTransformsAccessor.HasComponent(entity))
                {
                    randomPos = new float3();

                    if (WorldManager.Instance.starsAlignmentData.alignmentType == StarsAlignmentData.AlignmentType.Sphere)
                    {
                        // A unit direction times radius puts the star on the sphere's surface, not
                        // inside it.
                        float3 direction = random.NextFloat3Direction();
                        randomPos = new float3(WorldManager.Instance.starsAlignmentData.centre.x, WorldManager.Instance.starsAlignmentData.centre.y, WorldManager.Instance.starsAlignmentData.centre.z) +
                            (direction * WorldManager.Instance.starsAlignmentData.radius);
                    }
                    else if (WorldManager.Instance.starsAlignmentData.alignmentType == StarsAlignmentData.AlignmentType.Fixed)
                    {
                        // Fixed mode takes the i-th point for the i-th star, so points needs at
                        // least count entries.
                        randomPos = new float3(WorldManager.Instance.starsAlignmentData.points[i].x, WorldManager.Instance.starsAlignmentData.points[i].y, WorldManager.Instance.starsAlignmentData.points[i].z);
                    }
                    else
                    {
                        // NextFloat(0, size) minus half the size plus centre gives [centre −
                        // size/2, centre + size/2). For example, size 10 and centre 0 gives [-5,
                        // 5).
                        float x = random.NextFloat(0, WorldManager.Instance.starsAlignmentData.bounds.size.x) - WorldManager.Instance.starsAlignmentData.bounds.size.x / 2 + WorldManager.Instance.starsAlignmentData.bounds.center.x;
                        float y = random.NextFloat(0, WorldManager.Instance.starsAlignmentData.bounds.size.y) - WorldManager.Instance.starsAlignmentData.bounds.size.y / 2 + WorldManager.Instance.starsAlignmentData.bounds.center.y;
                        float z = random.NextFloat(0, WorldManager.Instance.starsAlignmentData.bounds.size.z) - WorldManager.Instance.starsAlignmentData.bounds.size.z / 2 + WorldManager.Instance.starsAlignmentData.bounds.center.z;

                        randomPos = new float3(x, y, z);
                    }

                    // The current position is saved before being overwritten, so Reset can restore
                    // it.
                    LocalTransform localTransform = _localTransformsAccessor[entity];
                    _selectedEntities.Add(entity);
                    _originalPositions.Add(localTransform.Position);

                    localTransform.Position = randomPos;
                    // Writing the struct back through the lookup applies the change. The local
                    // copy alone changes nothing.
                    _localTransformsAccessor[entity] = localTransform;
                }
            }

            entities.Dispose();
        }

        readonly float3 GetPointInsideSphere(Unity.Mathematics.Random random, Vector3 centre, float radius)
        {
            float3 direction = random.NextFloat3Direction();
            return new float3(WorldManager.Instance.starsAlignmentData.centre.x, WorldManager.Instance.starsAlignmentData.centre.y, WorldManager.Instance.starsAlignmentData.centre.z) + 
                (direction * WorldManager.Instance.starsAlignmentData.radius);
        }

        readonly float3 GetPointInsideBounds(Unity.Mathematics.Random random, Bounds bounds)
        {
            Debug.Log(bounds.size);
            float X, Y, Z;
            X = random.NextFloat(0, bounds.size.x) - bounds.size.x / 2 + bounds.center.x;
            Y = random.NextFloat(0, bounds.size.y) - bounds.size.y / 2 + bounds.center.y;
            Z = random.NextFloat(0, bounds.size.z) - bounds.size.z / 2 + bounds.center.z;

            return new float3(X, Y, Z);
        }

        private void Reset(ref SystemState state)
        {
            // Each saved entity must still exist with a LocalTransform, because the lookup indexer
            // is used without a HasComponent check.
            for (var i = 0; i < _selectedEntities.Length; i++)
            {
                var entity = _selectedEntities[i];
                var position = _originalPositions[i];
                // Only the position is restored; the star keeps its rotation and scale.
                var localTransform = _localTransformsAccessor[entity];
                localTransform.Position = position;
                _localTransformsAccessor[entity] = localTransform;
            }

            // Clearing both lists marks that no stars are moved, so OnUpdate will call Set again
            // the next time alignment is active.
            _selectedEntities.Clear();
            _originalPositions.Clear();
        }
    }
}

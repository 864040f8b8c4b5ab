/*
 * ECS component types for the star scene. The empty structs are tags that systems can filter on,
 * and StarMediaCollection is a class component that holds media for stars. StarsAlignmentComponent
 * holds no data itself: it groups per-layout components for box, sphere and fixed layouts, each
 * with a star count and an isActive flag.
 */
using System.Collections.Generic;
using System.Linq;
using Data;
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Rendering;

namespace Components
{
    public struct GameSceneTag : IComponentData
    {
    }

    public struct Star : IComponentData
    {
    }

    public struct AllStarsArrangementTag : IComponentData
    {
    }

    public struct ClearStarsBeforeArrangement : IComponentData
    {
    }


    public class StarMediaCollection : IComponentData
    {
        public IEnumerable<MediaData> mediaDatas;

        public void SetMediaDataCollection(IEnumerable<MediaData> mediaDatas)
        {
            // Stores a new list of deep copies, so later edits to the source items or the source
            // collection don't reach the component; a null argument throws from Select.
            this.mediaDatas = mediaDatas.Select(media => media.DeepCopy()).ToList();
        }
    }

    public struct StarsAlignmentComponent : IComponentData
    {
        #region Bounds

        public struct BoundsComponent : IComponentData
        {
            public float3 centre;
            public float3 size;
            public int count;
            public bool isActive;
        }

        #endregion

        #region Sphere

        public struct SphereComponent : IComponentData
        {
            public float3 centre;
            public float radius;
            public int count;
            public bool isActive;
        }

        #endregion

        #region Fixed

        public struct FixedPositionLTWComponent : IComponentData
        {
            public float3[] localToWorldMatrices;
            public int count;
            public bool isActive;
        }

        public struct FixedPositionRotationComponent : IComponentData
        {
            /// <summary>
            /// Full 4x4 transforms, unlike the float3 entries above, so rotation can be carried
            /// along with position.
            /// </summary>
            public float4x4[] localToWorldMatrices;
            public int count;
            public bool isActive;
        }

        #endregion
    }

    #region Setter Structs

    //Setters: 
    public struct StarsArrangementCreatorTag : IComponentData
    {
    }

    #endregion
}

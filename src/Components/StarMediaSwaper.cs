/*
 * A managed component holds the meshes and materials for stars, media frames and square and
 * rectangle media blocks. It is declared as a class, not a struct, because it holds Unity object
 * references, and it is marked Serializable.
 */
using System;
using Unity.Entities;
using UnityEngine;

namespace Components
{
    [Serializable]
    public class StarMediaSwaper : IComponentData
    {
        public Mesh starMesh;
        public Mesh mediaFrameMesh;
        public Mesh mediaSquareBlockMesh;
        public Mesh mediaRectangleBlockMesh;
        public Material starMaterial;
        public Material mediaFrameMaterial;
        public Material mediaBlockMaterial;
    }
}

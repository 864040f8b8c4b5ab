/*
 * Plain data: a mesh filter, with a star count and an active flag.
 */
using UnityEngine;

public class StarsAlignmentDataMesh
{
    public MeshFilter meshFilter;
    public int count;
    public bool isActive;
}

/*
 * Plain star-layout data: alignmentType names the layout kind, and the fields for sphere, bounds
 * and point layouts sit side by side.
 */
using UnityEngine;

public class StarsAlignmentData
{
    public Vector3 centre;
    public float radius;
    public int count;
    public bool isActive;
    public AlignmentType alignmentType;

    public Bounds bounds;
    public Vector3[] points;

    public enum AlignmentType
    {
        Sphere,
        Bounds,
        Fixed
    }
}

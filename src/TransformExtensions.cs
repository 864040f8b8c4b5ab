using UnityEngine;

public static class TransformExtensions
{
    /// <summary>
    /// The world position and rotation together, e.g. to hand a camera's pose to its parent.
    /// </summary>
    public static (Vector3 Pos, Quaternion Rot) GetPositionAndRotation(this Transform transform)
    {
        return (transform.position, transform.rotation);
    }
}

/*
 * Camera geometry helpers. The two FrustumSizeOnDistance overloads give the world-space width and
 * height of the view frustum slice at a given depth, and the centre of that slice.
 * GetDistanceFromObjectToFillScreen picks a camera distance at which an object's largest bounds
 * side fills the view, using CalculateBounds to combine renderer bounds down the hierarchy. The
 * aspect ratio always comes from Screen, not from the camera.
 */
using UnityEngine;

public static class CameraExtensions
{
    public static void FrustumSizeOnDistance(this Camera cam, Vector3 point, out Vector2 frustomSize, out Vector3 frustumCentre)
    {
        // Half of the vertical field of view in radians, so a 60° field of view gives 30°, about
        // 0.524.
        float angle = cam.fieldOfView / 2 * Mathf.PI / 180;

        Vector3 camPos = cam.transform.position;
        Vector3 camDir = cam.transform.forward;

        var v = point - camPos;
        // Projecting onto the forward axis measures depth along the view direction, so off-axis
        // points at the same depth give the same slice.
        var p = Vector3.Project(v, camDir);
        var dicstance = p.magnitude;

        frustumCentre = camPos + p;

        // With a depth of 10 and a 60° field of view, height = 2 * 10 * tan 30° ≈ 11.55.
        var height = 2 * dicstance * Mathf.Tan(angle);
        var width = Screen.width * height / Screen.height;
        frustomSize = new Vector2(width, height);
    }

    public static void FrustumSizeOnDistance(this Camera cam, float depth, out Vector2 frustomSize, out Vector3 frustumCentre)
    {
        float angle = cam.fieldOfView / 2 * Mathf.PI / 180;

        frustumCentre = cam.transform.position + cam.transform.forward * depth;

        var height = 2 * depth * Mathf.Tan(angle);
        var width = Screen.width * height / Screen.height;
        frustomSize = new Vector2(width, height);
    }

    public static float GetDistanceFromObjectToFillScreen(this Camera cam, GameObject obj)
    {
        Bounds bounds = CalculateBounds(obj.transform);

        // Holds the largest side of the box.
        float maxRadius = Mathf.Max(bounds.size.x, bounds.size.y, bounds.size.z);

        float halfFOVRad = cam.fieldOfView / 2 * Mathf.Deg2Rad;
        float distance;

        // In landscape the size is fitted to the vertical view. In portrait it is scaled by
        // height/width so that it fits across. For example, size 2 at 60° in landscape gives 2 /
        // (0.577 * 2) ≈ 1.73, plus 1 ≈ 2.73.
        if (Screen.width > Screen.height) //横長画面のとき
        {
            distance = maxRadius / (Mathf.Tan(halfFOVRad) * 2);
        }
        else //縦長画面のとき
        {
            distance = Screen.height * maxRadius / (Mathf.Tan(halfFOVRad) * Screen.width * 2);
        }
        // Moves the camera back by half the size, so the fitted plane sits near the object's front
        // rather than its centre.
        distance += maxRadius / 2;
        return distance;
    }

    private static Bounds CalculateBounds(Transform obj)
    {
        // A Renderer on a node ends the recursion, so its children are not included.
        Renderer renderer = obj.GetComponent<Renderer>();

        if (renderer != null) return renderer.bounds;

        // A zero-size box at the node's position, so the pivot is always inside the result. With
        // no renderers anywhere, the result is a point.
        Bounds bounds = new Bounds(obj.position, Vector3.zero);

        foreach (Transform child in obj)
        {
            Bounds childBounds = CalculateBounds(child);
            bounds.Encapsulate(childBounds);
        }
        return bounds;
    }
}

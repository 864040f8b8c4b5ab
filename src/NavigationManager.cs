using System;
using UnityEngine;

/// <summary>
/// Relays camera pivot events and tracks the single pivoted object in RuntimeData.PivotedObject.
/// </summary>
public class NavigationManager : MonoBehaviour
{
    public static event Action<GameObject> OnPivotNeed;
    public static event Action<GameObject> OnPivoted;
    public static event Action<GameObject> OnUnpivoted;

    private void OnEnable()
    {
        WorldManager.OnPivotNeed += PivotCamera;
        CameraController.OnPivoted += OnCameraPivoted;
        CameraController.OnUnpivoted += OnCameraUnpivoted;
    }
    private void OnDisable()
    {
        WorldManager.OnPivotNeed -= PivotCamera;
        CameraController.OnPivoted -= OnCameraPivoted;
        CameraController.OnUnpivoted -= OnCameraUnpivoted;
    }
    private void PivotCamera(GameObject obj)
    {
        OnPivotNeed?.Invoke(obj);
    }
    private void OnCameraPivoted(GameObject obj)
    {
        // When pivoting to a new object, it raises an unpivot for the old one first so at most one
        // object is marked pivoted.
        if (RuntimeData.PivotedObject != null)
            OnCameraUnpivoted(RuntimeData.PivotedObject);

        RuntimeData.PivotedObject = obj;
        OnPivoted?.Invoke(obj);
    }
    private void OnCameraUnpivoted(GameObject obj)
    {
        OnUnpivoted?.Invoke(obj);
        RuntimeData.PivotedObject = null;
    }
}

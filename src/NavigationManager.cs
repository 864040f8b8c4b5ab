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
        // When pivoting to a new object, it raises an unpivot first so at most one object is
        // marked pivoted. The unpivot event receives the new object, not the old one.
        if (RuntimeData.PivotedObject != null)
            OnCameraUnpivoted(obj);

        RuntimeData.PivotedObject = obj;
        OnPivoted?.Invoke(obj);
    }
    private void OnCameraUnpivoted(GameObject obj)
    {
        OnUnpivoted?.Invoke(obj);
        RuntimeData.PivotedObject = null;
    }
}

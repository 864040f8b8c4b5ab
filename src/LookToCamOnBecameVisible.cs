using UnityEngine;

/// <summary>
/// Turns the object to face the main camera each time it comes into view, while enabled.
/// </summary>
public class LookToCamOnBecameVisible : MonoBehaviour
{
    private void OnBecameVisible()
    {
        if (!enabled || Camera.main == null)
            return;

        transform.LookAt(Camera.main.transform.position, Camera.main.transform.up);
    }
}

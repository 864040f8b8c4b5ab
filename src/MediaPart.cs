using UnityEngine;

/// <summary>
/// One media item on a planet's ring.
/// </summary>
public class MediaPart : MonoBehaviour
{
}

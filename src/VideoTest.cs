/*
 * Declares a component whose Start and Update bodies are empty, so it performs no work.
 */
using UnityEngine;
using UnityEngine.Video;

public class VideoTest : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}

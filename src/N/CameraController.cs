/*
 * Holds this object at the offset from the player measured in Start, reapplying it in LateUpdate
 * every frame.
 */
using UnityEngine;

namespace N { 
public class CameraController: MonoBehaviour
{
    [SerializeField] private GameObject player;
    private Vector3 offset;
    

    void Start()
    {
        offset = transform.position -  player.transform.position;
    }
    void LateUpdate()
    {
        transform.position = player.transform.position + offset;
    }
}
}

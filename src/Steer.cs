/*
 * Rotate sets the local yaw to angle times the multiplier and zeroes x and z. Angle reads the yaw
 * back in the 0–360 range.
 */
using UnityEngine;

[System.Serializable]
public class Steer : MonoBehaviour
{
    [SerializeField] private float _multiplayer = 1f;

    public float Angle => transform.localEulerAngles.y;

    public void Rotate(float angle)
    {
        transform.localEulerAngles = new Vector3(0f, angle * _multiplayer, 0f);
    }
}

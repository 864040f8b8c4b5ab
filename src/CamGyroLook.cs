/*
 * Turns this transform by the device gyroscope's angular velocity each frame, and removes itself
 * in Awake when no gyroscope exists.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class CamGyroLook : MonoBehaviour
{
    [SerializeField] private float _speed = 1;
    private void Awake()
    {
        if (Gyroscope.current == null)
        {
            Destroy(this);
            return;
        }
        Gyroscope.current.samplingFrequency = 16;
    }
    private void LateUpdate()
    {
        var gyroRotate = Gyroscope.current.angularVelocity.ReadValue();
        // The x and y rates are negated and scaled by _speed and frame time; the z rate is
        // dropped, so the view never rolls.
        transform.Rotate(-gyroRotate.x * _speed * Time.deltaTime, -gyroRotate.y * _speed * Time.deltaTime, 0, Space.Self);
    }
    private void OnEnable()
    {
        if (Gyroscope.current == null)
        {
            return;
        }
        InputSystem.EnableDevice(Gyroscope.current);
    }
    private void OnDisable()
    {
        if (Gyroscope.current == null)
        {
            return;
        }
        InputSystem.DisableDevice(Gyroscope.current);
    }
}

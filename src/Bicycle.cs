/*
 * Makes a wheeled transport behave like a bicycle. Each frame it turns the pedals in step with the
 * first drive wheel's rotation speed. While grounded, it can pull the body back upright. It then
 * runs the base update and leaves only the x angle on the first turn wheel's visual.
 */
using UnityEngine;

public class Bicycle : WheelnedTransportGeneric<BicycleData>
{
    [Header("Bicycle Settings")]
    [SerializeField] private Transform _pedals;
    [SerializeField] private float _stabilizeSpeed = 10f;
    [SerializeField] private bool _stabilize;

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
    }

    protected override void Update()
    {
        float rotationSpeed = _driveWheels[0].WheelCollider.rotationSpeed;

        // Scaling by the frame time makes the pedals follow the wheel's per-second rate whatever
        // the frame rate.
        _pedals.Rotate(_pedals.right, rotationSpeed * Time.deltaTime, Space.World);

        Stabilize();

        base.Update();

        // This runs after base.Update, so the visual ends the frame with y and z zeroed and only
        // its x angle kept.
        _turnWheels[0].VisualTf.localEulerAngles = new Vector3(_turnWheels[0].VisualTf.localEulerAngles.x, 0f,
            0f);
    }

    private void Stabilize()
    {
        if (!_isGrounded) return;
        if (!_stabilize) return;
        
        Quaternion realRotation = transform.rotation;
        Vector3 forward = transform.forward;
        // Projecting world up onto the plane normal to forward gives the upright direction with no
        // roll about the travel axis.
        Vector3 fixTorqueDirrection = Vector3.ProjectOnPlane(Vector3.up, forward).normalized;
        Quaternion stabiliseRotation = Quaternion.FromToRotation(transform.up, fixTorqueDirrection) * realRotation;
        // The blend factor is deltaTime times the speed. At 60 fps and a speed of 10, each frame
        // covers about a sixth of the remaining tilt.
        _rigidbody.MoveRotation(Quaternion.Slerp(realRotation, stabiliseRotation, Time.deltaTime * _stabilizeSpeed));
    }
}

using UnityEngine;

/// <summary>
/// Settings of a vehicle on wheel colliders: the motor torque on the drive wheels and how far and
/// how fast (degrees per second) the turn wheels steer.
/// </summary>
[CreateAssetMenu(fileName = "WheelnedTransportData", menuName = "ScriptableObjects/Transport/WheelnedTransportData")]
public class WheelnedTransportData : RBTransportData
{
    [SerializeField] private float _motorForce = 500f;
    [SerializeField] private float _turnMaxAngleY = 30f;
    [SerializeField] private float _turnMinAngleY = -30f;
    [SerializeField] private float _turnSpeed = 90f;

    public float MotorForce => _motorForce;
    public float TurnMaxAngleY => _turnMaxAngleY;
    public float TurnMinAngleY => _turnMinAngleY;
    public float TurnSpeed => _turnSpeed;
}

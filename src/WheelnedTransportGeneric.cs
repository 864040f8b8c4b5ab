/*
 * Drives a rigidbody vehicle through WheelCollider-backed wheels on top of TransportRB.
 * FixedUpdate runs in a fixed order: movement, a horizontal speed cap that also refreshes _speed,
 * a grounding check, braking whenever throttle is zero, pitch control in the air, stabilizing
 * torque, and the readouts. Update then sorts the pose into _state from wheel contacts, and the
 * next physics steps use that state for fly control, side-up torque and crash righting. Optional
 * rigidbody torques add a push when starting off and a counter push when braking.
 */
using UnityEngine;
using Utility;
using System.Collections;
using TMPro;
using Zenject;

public class WheelnedTransportGeneric<TData> : TransportRB<TData> where TData : WheelnedTransportData
{
    /// <summary>
    /// The front and back arrays only feed SetState; grounding, torque, steering and braking use
    /// the drive and turn arrays. Index 0 of _driveWheels is read by the readouts and the drive
    /// sound, so that array must not be empty.
    /// </summary>
    [Header("Wheels")]
    [SerializeField] protected Wheel[] _driveWheels;
    [SerializeField] protected Wheel[] _turnWheels;
    [SerializeField] protected Wheel[] _frontWheels;
    [SerializeField] protected Wheel[] _backWheels;
    [SerializeField] protected Steer _steer;
    [Header("Side Up Stabilize Settings")]
    [SerializeField] protected bool _stabilizeWhenSideUp;
    [SerializeField] protected float _sideUpStabilizeTorque;
    [Header("Rigidbody Torque Settings")]
    [SerializeField] protected bool _addTorqueToRigidbody = true;
    [SerializeField] protected float _rigidbodyTorqueDriveSpeedStep = 2f;
    [SerializeField] protected float _rigidbodyTorqueBrakeSpeedStep = 10f;
    [SerializeField] protected float _rigidbodyDriveTorque = 21000;
    [SerializeField] protected float _rigidbodyBrikeTorque = 20000;
    [Header("Fly Settings")]
    [SerializeField] protected bool _controllFlaying;
    [SerializeField] protected float _flyControllSpeed = 30;
    [Header("Brake Settings")]
    [SerializeField] protected bool _keepStrongOnBrake;
    [SerializeField] protected float _keepStrongOnBrakeAngleStep = 1.25f;

    // The ride's readouts on the game-mode panel.
    [Inject(Id = "Ground")] protected readonly TextMeshProUGUI _groundText;
    [Inject(Id = "Torque")] protected readonly TextMeshProUGUI _torqueText;
    [Inject(Id = "Brake")] protected readonly TextMeshProUGUI _brakeText;

    protected bool _isGrounded;
    /// <summary>
    /// SetState writes this in Update, and the fixed-step handlers read it, so they act on the pose
    /// from the latest frame.
    /// </summary>
    protected State _state;

    protected enum State { FullyGrounded, FrontAbove, BackAbove, Crash, Fly }

    protected override void FixedUpdate()
    {
        Move();
        // Runs before the grounding and brake steps, so they see this step's capped _speed.
        ClampAndSetVelocity();
        CheckIsTrasportGrounded();
        if (CheckForBrake())
        {
            BrakeEnter();
        }
        else
        {
            BrakeCancel();
        }
        ControllFlaying();
        SideUpStabilze();
        ShowState();
    }

    /// <summary>
    /// Whether a wheel touches ground, and the first drive wheel's motor and brake torques.
    /// </summary>
    private void ShowState()
    {
        _groundText.text = "Ground: " + _isGrounded;
        _torqueText.text = "Torque: " + _driveWheels[0].WheelCollider.motorTorque.ToString("0");
        _brakeText.text = "Brake: " + _driveWheels[0].WheelCollider.brakeTorque.ToString("0");
    }

    protected override void Update()
    {
        base.Update();
        CrashHandler();
        SetState();

    }

    public override void Activate()
    {
        base.Activate();
        foreach (Wheel wheel in _driveWheels)
        {
            wheel.Activate();
        }
        foreach (Wheel wheel in _turnWheels)
        {
            wheel.Activate();
        }
    }

    public override void Deactivate()
    {
        base.Deactivate();
        foreach (Wheel wheel in _driveWheels)
        {
            wheel.Deactivate();
        }
        foreach (Wheel wheel in _turnWheels)
        {
            wheel.Deactivate();
        }
    }

    protected override void Drive(Vector2 input)
    {
        foreach (Wheel wheel in _driveWheels)
        {
            wheel.SetTorque(_tData.MotorForce * input.y);
        }
        SetTorqueToRigidbodyOnStartDrive();
    }

    protected override void Turn(Vector2 input)
    {
        // For example, input.x 0.5 with a 30-degree max gives 15; any target outside
        // [TurnMinAngleY, TurnMaxAngleY] is clamped to that range.
        float turnAngle = Mathf.Clamp(input.x * _tData.TurnMaxAngleY, _tData.TurnMinAngleY, _tData.TurnMaxAngleY);
        float newAngle;
        foreach (Wheel wheel in _turnWheels)
        {
            // Each step moves at most TurnSpeed times the fixed step, in degrees, so steering
            // eases toward the target; the steer model follows at the same rate.
            newAngle = Mathf.MoveTowardsAngle(wheel.WheelCollider.steerAngle, turnAngle, Time.fixedDeltaTime * _tData.TurnSpeed);
            wheel.Turn(newAngle);
        }
        newAngle = Mathf.MoveTowardsAngle(_steer.Angle, turnAngle, Time.fixedDeltaTime * _tData.TurnSpeed);
        _steer.Rotate(newAngle);
    }

    protected override void ClampAndSetVelocity()
    {
        // Only the horizontal part is capped, so falling speed is untouched. For example,
        // horizontal (30, 0, 40) has length 50, and with MaxSpeed 25 it becomes (15, 0, 20).
        Vector3 verticalVelocity = Vector3.Project(_rigidbody.linearVelocity, Vector3.up);
        Vector3 horizontalVelocity = _rigidbody.linearVelocity - verticalVelocity;
        _speed = horizontalVelocity.magnitude;
        if (_speed > _tData.MaxSpeed)
        {
            _speed = _tData.MaxSpeed;
            horizontalVelocity = horizontalVelocity.normalized * _speed;
            _rigidbody.linearVelocity = horizontalVelocity + verticalVelocity;
        }
    }

    protected override bool CheckForBrake()
    {
        // Zero throttle means braking; any forward or reverse input releases the brake.
        return _movementInput.GetValue().y == 0;
    }

    protected override void BrakeEnter()
    {
        // The guard makes the wheels brake, the torque push fire and the coroutine start once per
        // brake, not on every physics step.
        if (_isBraked)
        {
            return;
        }
        foreach (Wheel wheel in _driveWheels)
        {
            wheel.BrakeDown();
        }
        foreach (Wheel wheel in _turnWheels)
        {
            wheel.BrakeDown();
        }
        _isBraked = true;
        SetTorqueToRigidbodyOnBrike();
        if (_keepStrongOnBrake)
        {
            StartCoroutine(KeepStrongOnBrake());
        }
    }

    protected override void BrakeCancel()
    {
        if (!_isBraked)
        {
            return;
        }
        foreach (Wheel wheel in _driveWheels)
        {
            wheel.BrakeUp();
        }
        foreach (Wheel wheel in _turnWheels)
        {
            wheel.BrakeUp();
        }
        _isBraked = false;
    }

    protected override void SetDriveSound()
    {
        // Volume follows the first drive wheel's spin in degrees per second; for example, 50 gives
        // 0.5.
        _driveAudioSource.volume = _driveWheels[0].WheelCollider.rotationSpeed / 100;
    }
    protected override void CrashHandler()
    {
        if (_state != State.Crash || !_fixOnCrash)
        {
            return;
        }
        // Turns the up axis to oppose gravity while keeping the heading; this repeats every frame
        // while the state stays Crash.
        transform.rotation = Quaternion.FromToRotation(transform.up, -Physics.gravity) * transform.rotation;
    }

    private void CheckIsTrasportGrounded()
    {
        // True if any drive or turn wheel touches the ground; the front and back arrays are not
        // checked here.
        _isGrounded = false;
        foreach (Wheel wheel in _driveWheels)
        {
            if (wheel.IsGrounded)
            {
                _isGrounded = true;
                break;
            }
        }
        if (!_isGrounded)
        {
            foreach (Wheel wheel in _turnWheels)
            {
                if (wheel.IsGrounded)
                {
                    _isGrounded = true;
                    break;
                }
            }
        }
    }

    protected virtual void SetTorqueToRigidbodyOnStartDrive()
    {
        // Acts only when enabled, grounded, with forward throttle, and at or below the speed step
        // (2 by default). With the default torque, throttle 0.5 applies 10500 about the negative
        // right axis.
        if (!_addTorqueToRigidbody || !_isGrounded || _movementInput.GetValue().y <= 0 || _speed > _rigidbodyTorqueDriveSpeedStep)
        {
            return;
        }
        float torqueValue = _rigidbodyDriveTorque * Mathf.Clamp(_movementInput.GetValue().y, -1, 1);
        _rigidbody.AddTorque(-transform.right * torqueValue);
    }

    protected virtual void SetTorqueToRigidbodyOnBrike()
    {
        if (!_addTorqueToRigidbody || !_isGrounded || _speed < _rigidbodyTorqueBrakeSpeedStep)
        {
            return;
        }
        // The magnitude does not depend on the current speed: with the defaults and MaxSpeed 30 it
        // is 20000 * 30 / 10 = 60000. It applies only at speed 10 or above, in the opposite
        // direction to the start push.
        float torqueValue = _rigidbodyBrikeTorque * _tData.MaxSpeed / _rigidbodyTorqueBrakeSpeedStep;
        _rigidbody.AddTorque(transform.right * torqueValue);
    }

    protected virtual void ControllFlaying()
    {
        if (_state != State.Fly || !_controllFlaying)
        {
            return;
        }
        Quaternion currentRotation = transform.rotation;
        Vector3 right = transform.right;
        // The target up is world up projected onto the plane normal to the vehicle's right axis,
        // so the correction only pitches the vehicle. The slerp factor is the fixed step times the
        // speed, which gives 0.6 at a 0.02 step and the default 30.
        Vector3 newTargetUpDirection = Vector3.ProjectOnPlane(Vector3.up, right).normalized;
        Quaternion newTargetRotation = Quaternion.FromToRotation(transform.up, newTargetUpDirection) * currentRotation;
        _rigidbody.MoveRotation(Quaternion.Slerp(currentRotation, newTargetRotation, Time.fixedDeltaTime * _flyControllSpeed));
    }

    protected virtual void SideUpStabilze()
    {
        if (_stabilizeWhenSideUp)
        {
            if (_state == State.FrontAbove)
            {
                // FrontAbove pushes about +right and BackAbove about -right; FullyGrounded, Fly
                // and Crash get no torque.
                Vector3 torqueDirection = transform.right * _sideUpStabilizeTorque;
                _rigidbody.AddTorque(torqueDirection);
            }
            else if (_state == State.BackAbove)
            {
                Vector3 torqueDirection = -transform.right * _sideUpStabilizeTorque;
                _rigidbody.AddTorque(torqueDirection);
            }
        }
    }
    private IEnumerator KeepStrongOnBrake()
    {
        // Starts only when moving within the angle step (1.25 degrees by default) of forward. The
        // loop then strips sideways velocity each physics step until the brake releases or _speed
        // drops to 1.
        if (Vector3.Angle(_rigidbody.linearVelocity, transform.forward) > _keepStrongOnBrakeAngleStep)
        {
            yield break;
        }
        while (_isBraked && _speed > 1)
        {
            _rigidbody.linearVelocity -= Vector3.Project(_rigidbody.linearVelocity, transform.right);
            yield return new WaitForFixedUpdate();
        }
    }

    protected virtual void SetState()
    {
        if (_isGrounded)
        {
            // Starts as FrontAbove; a grounded front wheel makes it FullyGrounded, which then
            // becomes BackAbove unless a back wheel is also grounded. So no front contact gives
            // FrontAbove whatever the back wheels do.
            _state = State.FrontAbove;
            foreach (Wheel wheel in _frontWheels)
            {
                if (wheel.IsGrounded)
                {
                    _state = State.FullyGrounded;
                    break;
                }
            }
            if (_state == State.FullyGrounded)
            {
                _state = State.BackAbove;
                foreach (Wheel wheel in _backWheels)
                {
                    if (wheel.IsGrounded)
                    {
                        _state = State.FullyGrounded;
                        break;
                    }
                }
            }
        }
        else
        {
            // With no drive or turn wheel touching, a tilt past the base crash angle while nearly
            // stopped counts as Crash, for example lying on the roof at 180 degrees with zero
            // speed; anything else is Fly.
            if (Vector3.Angle(transform.up, -Physics.gravity) > _fixOnCrashAngleStep && _speed < 0.1f)
            {
                _state = State.Crash;
            }
            else
            {
                _state = State.Fly;
            }
        }
    }
}

/*
 * Wraps a WheelCollider with setters for torque, steering and braking. FixedUpdate samples ground
 * contact into IsGrounded and a stored hit. Update copies the collider's rotation to the visual
 * and drives slip audio, particles and a trail. All three effects use the sum of the stored hit's
 * absolute forward and sideways slip. Activate and Deactivate toggle the collider and every effect
 * together.
 */
using UnityEngine;


[System.Serializable]
public class Wheel : MonoBehaviour, IActivable
{
    [SerializeField] private Transform _visualTf;
    [SerializeField] private WheelCollider _wheelCollider;
    [Header("Slip Audio Settings")]
    [SerializeField] private AudioSource _slipAudioSource;
    [SerializeField] private MinMax _audioSlipRange;
    [Header("Slip Trail Settings")]
    [SerializeField] private TrailRenderer _slipTrail;
    [SerializeField] private float _trailSlipStep;
    [Header("Slip Particle Settings")]
    [SerializeField] private ParticleSystem _slipParticle;
    [SerializeField] private MinMax _particleSlipRange;
    [SerializeField] private float _brakeSlipMultiplayer;
    [SerializeField] private float _brakeTorque = 10000f;

    private float _forwardDefaultStiffness;
    private float _sidewayDefaultStiffness;

    /// <summary>
    /// Filled during the physics step and read in the frame update, so the effects show the latest
    /// physics contact.
    /// </summary>
    private WheelHit _wheelHit;

    public WheelCollider WheelCollider => _wheelCollider;
    public Transform VisualTf => _visualTf;
    public bool IsGrounded { get; private set; }

    private void Awake()
    {
        _forwardDefaultStiffness = _wheelCollider.forwardFriction.stiffness;
        _sidewayDefaultStiffness = _wheelCollider.sidewaysFriction.stiffness;
    }

    private void Update()
    {
        SetWheelVisuals();
        SetVFX();
    }

    private void FixedUpdate()
    {
        SetGroundingProperties();
    }

    public void Activate()
    {
        _wheelCollider.enabled = true;
        _slipAudioSource.enabled = true;
        _slipTrail.enabled = true;
        _slipParticle.gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        _wheelCollider.enabled = false;
        _slipAudioSource.enabled = false;
        _slipTrail.enabled = false;
        _slipParticle.gameObject.SetActive(false);
    }

    public void SetTorque(float torque)
    {
        // The torque persists on the collider until the next call.
        _wheelCollider.motorTorque = torque;
    }

    public void Turn(float angle)
    {
        _wheelCollider.steerAngle = angle;
    }

    public void BrakeDown()
    {
        // Applies the fixed _brakeTorque. BrakeUp sets it back to zero.
        _wheelCollider.brakeTorque = _brakeTorque;
    }

    public void BrakeUp()
    {
        _wheelCollider.brakeTorque = 0f;
    }

    private void SetGroundingProperties()
    {
        // When the wheel is off the ground, IsGrounded turns false and every effect checks it
        // first, so a stale hit is never read.
        IsGrounded = _wheelCollider.GetGroundHit(out _wheelHit);
    }

    private void SetWheelVisuals()
    {
        _wheelCollider.GetWorldPose(out Vector3 wheelPosition, out Quaternion wheelRotation);
        // Only the rotation is copied, and the visual keeps its own transform position.
        _visualTf.rotation = wheelRotation;
    }

    private void SetVFX()
    {
        SetSlipSound();
        SetSlipParticle();
        SetSlipTrails();
    }

    private void SetSlipSound()
    {
        if (IsGrounded)
        {
            // The volume maps linearly to the 0–0.5 range. With a min of 0.2, a max of 1.0 and a
            // slip of 0.6, it gives 0.4/0.8×0.5 = 0.25. Any slip above max gives 0.5.
            float slip = (Mathf.Abs(_wheelHit.forwardSlip) + Mathf.Abs(_wheelHit.sidewaysSlip));
            float volume;

            if (slip < _audioSlipRange.min)
                volume = 0;
            else
            {
                if (slip > _audioSlipRange.max) volume = 0.5f;
                else
                    volume = (slip - _audioSlipRange.min) / (_audioSlipRange.max - _audioSlipRange.min) * 0.5f;
            }

            _slipAudioSource.volume = volume;
        }
        else _slipAudioSource.volume = 0f;
    }

    private void SetSlipParticle()
    {
        if (IsGrounded)
        {
            // Only the range's min matters here. The particles play whenever the slip exceeds it.
            if ((Mathf.Abs(_wheelHit.forwardSlip) + Mathf.Abs(_wheelHit.sidewaysSlip)) > _particleSlipRange.min)
            {
                _slipParticle.Play();
            }
            else
            {
                _slipParticle.Stop();
            }
        }
        else _slipParticle.Stop();
    }

    private void SetSlipTrails()
    {
        if (IsGrounded)
        {
            // The trail emits only while the slip exceeds _trailSlipStep. It stops the moment the
            // wheel leaves the ground.
            if ((Mathf.Abs(_wheelHit.forwardSlip) + Mathf.Abs(_wheelHit.sidewaysSlip)) > _trailSlipStep)
            {
                _slipTrail.emitting = true;
            }
            else
            {
                _slipTrail.emitting = false;
            }
        }
        else _slipTrail.emitting = false;
    }

    private void OnDrawGizmos()
    {
        // Queries the collider directly instead of the cached hit. It draws the contact point and
        // the normal, forward and sideways directions, each line one unit long.
        if (_wheelCollider.GetGroundHit(out var hit))
        {
            // Точка контакта
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(hit.point, 0.1f);

            // Нормаль
            Gizmos.color = Color.green;
            Gizmos.DrawLine(hit.point, hit.point + hit.normal);

            // Forward direction
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(hit.point, hit.point + hit.forwardDir);

            // Sideways direction
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(hit.point, hit.point + hit.sidewaysDir);
        }
    }
}

/*
 * Provides an abstract base for vehicles. FixedUpdate calls Move, which applies the
 * Zenject-injected "Look" input to Turn before the "Movement" input to Drive. Update sets the
 * drive sound volume from _speed. Subclasses supply driving, turning, braking checks and velocity
 * clamping.
 */
using Zenject;
using UnityEngine;

public abstract class Transport<TData> : MonoBehaviour, IActivable
    where TData : TransportData
{
    [SerializeField] protected TData _tData;
    [SerializeField] protected Transform _body;
    [SerializeField] protected AudioSource _driveAudioSource;

    [Inject(Id = "Movement")] protected readonly IValueInput<Vector2> _movementInput;
    [Inject(Id = "Look")] protected readonly IValueInput<Vector2> _lookInput;
    
    protected float _speed;
    protected bool _isBraked;

    protected abstract void Drive(Vector2 movInput);

    protected abstract void Turn(Vector2 lookInput);

    protected abstract bool CheckForBrake();

    protected abstract void ClampAndSetVelocity();

    protected virtual void Update()
    {
        SetDriveSound();
    }

    protected virtual void FixedUpdate()
    {
        Move();
    }
    
    protected virtual void Move()
    {
        Turn(_lookInput.GetValue());
        Drive(_movementInput.GetValue());
    }

    protected virtual void BrakeEnter()
    {
        _isBraked = true;
    }

    protected virtual void BrakeCancel()
    {
        _isBraked = false;
    }

    protected virtual void SetDriveSound()
    {
        // Volume rises linearly with speed. For example, a speed of 5 with a MaxSpeed of 20 gives
        // 0.25.
        _driveAudioSource.volume = _speed / _tData.MaxSpeed;
    }

    public virtual void Activate()
    {
        // Disabling the component stops its Update and FixedUpdate, which halts input handling and
        // sound updates.
        enabled = true;
        _driveAudioSource.enabled = true;
    }

    public virtual void Deactivate()
    {
        enabled = false;
        _driveAudioSource.enabled = false;
    }
}

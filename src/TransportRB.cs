/*
 * Adds Rigidbody physics to the transport base. It caches the body in Awake and records its linear
 * speed after each physics step. It can clamp velocity to MaxSpeed and can toggle isKinematic
 * along with activation.
 */
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(Rigidbody))]
public abstract class TransportRB<TData> : Transport<TData>
    where TData : RBTransportData
{
    [SerializeField] protected bool _useKinematicToSetActivity = true;
    [Header("Crash settings")]
    [SerializeField] protected bool _fixOnCrash = true;
    [SerializeField] protected float _fixOnCrashAngleStep = 60f;
    protected Rigidbody _rigidbody;

    protected virtual void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
    }

    protected override void Update()
    {
        base.Update();
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        
        // _speed is refreshed after Move. Code inside Move that reads _speed sees the previous
        // step's value.
        _speed = _rigidbody.linearVelocity.magnitude;
    }

    protected override void ClampAndSetVelocity()
    {
        if (_speed > _tData.MaxSpeed)
        {
            // The direction is kept and only the length is capped. A velocity of (30,0,40) has a
            // magnitude of 50, so with a max of 20 it becomes (12,0,16).
            _rigidbody.linearVelocity = _rigidbody.linearVelocity.normalized * _tData.MaxSpeed;
            _speed = _tData.MaxSpeed;
        }
    }

    protected virtual void CrashHandler()
    {
    }

    public override void Activate()
    {
        base.Activate();

        // A deactivated transport stays kinematic, so physics stops moving it until activation.
        if (_useKinematicToSetActivity)
            _rigidbody.isKinematic = false;
    }

    public override void Deactivate()
    {
        base.Deactivate();

        if (_useKinematicToSetActivity)
            _rigidbody.isKinematic = true;
    }
}

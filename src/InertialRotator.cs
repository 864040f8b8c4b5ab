/*
 * Spins an object from drag input and lets it keep turning after release, slowing by a fixed step
 * each frame. The base class rotates about the main camera's up and right axes. The globe subclass
 * blocks input during the media swap animation or game mode, merges repeated flicks in a similar
 * direction and plays a tick sound as the rotation sweeps past a set angle. While a spin runs it
 * listens for a pointer press, which stops the spin when it lands on UI or misses the Earth layer.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class EarthInertialRotator : InertialRotator
{
	[SerializeField] private Pooler<AudioSource> _soundPooler;
	[SerializeField] private float _soundStepAngle;

	private InputAction _touchContactAction;
    private Quaternion _lastRotation;

	private bool _isActive;

    public static event System.Action<Vector2> OnStarted;
    public static event System.Action OnStoped;

	Vector2 _lastDirection;
	
    private void Awake()
    {
		// Created but not enabled here; it is enabled only while a spin runs, so presses outside a
		// spin are ignored.
		_touchContactAction = new InputAction(type: InputActionType.Button, binding: "<Pointer>/press");
        _touchContactAction.performed += OnPressed;
    }

	private void Start()
	{
		_lastRotation = transform.localRotation;
	}

    private void Update()
    {
        if (!_isActive) return;

        var rotation = transform.localRotation;

        // A tick plays each time the rotation has moved more than the step angle from where the
        // last tick played.
        if (Quaternion.Angle(_lastRotation, rotation) > _soundStepAngle)
        {
            PlayAudio();

            _lastRotation = rotation;
        }
    }

    public override void Rotate(Vector2 direction)
	{
		if(!RuntimeData.IsMediasSwapingAnimationActive && !RuntimeData.GameMode)
			base.Rotate(direction);
	}

	public override void InertialRotate(Vector2 direction)
	{
		// By operator precedence this returns whenever game mode is on, or when no spin is active
		// while the media swap animation runs.
		if (!_isActive && RuntimeData.IsMediasSwapingAnimationActive || RuntimeData.GameMode) return;

		if(direction.magnitude < 5)
		{
			Stop();

			return;
		}

		// Flicks within 20 degrees of the last one add up: a last direction of magnitude 100 along
		// x plus a new (30,0) gives (130,0), so each flick speeds the spin.
		if (_lastDirection != Vector2.zero && Vector2.Angle(direction, _lastDirection) < 20)
		{

			_lastDirection = _lastDirection.magnitude * direction.normalized + direction;
        }
		else
		{
			_lastDirection = direction;
		}

		base.InertialRotate(_lastDirection);
        OnStarted?.Invoke(_lastDirection);

        _isActive = true;
		ActivateInput();
	}

	protected override void OnRotated(float magintude)
	{
		// The spin's final zero: it slowed to a halt by itself, so it stops as a press off the
		// globe would stop it.
		if (_isActive && _rotatorCoroutine == null)
			Stop();
	}

	private void PlayAudio()
	{
		var sound = _soundPooler.Get();

		if(!sound.isPlaying)
		{
			sound.Play();
		}

		_soundPooler.Return(sound);
	}

    private void Stop()
	{
		if(_rotatorCoroutine != null)
        	StopCoroutine(_rotatorCoroutine);

		_isActive = false;

		DeactivateInput();

		OnStoped?.Invoke();

		_lastDirection = Vector2.zero;
    }

	private void ActivateInput()
	{
		_touchContactAction.Enable();
	}

	private void DeactivateInput()
	{
		_touchContactAction.Disable();
	}

    private void OnPressed(InputAction.CallbackContext context)
	{
		var touchPosition = Pointer.current.position.ReadValue();

		if(MyMath.IsGUIOnPosition(touchPosition))
		{
			Stop();

			return;
		}

		// The raycast is limited to the Earth layer, so no collider hit means the press was off
		// the globe.
		int mask =  1 << LayerMask.NameToLayer("Earth");
        Physics.Raycast(Camera.main.ScreenPointToRay(touchPosition), out RaycastHit hit, Scriptables.Settings.Instance.RaycastLenght, mask);
        
		if(hit.collider == null)
        {
			Stop();
        }
	}
}

public class InertialRotator : MonoBehaviour
{
	[SerializeField] protected float _speed;
	[SerializeField] protected float _acceleration;
	[SerializeField] protected UnityEvent _onFastRotated;

	protected Coroutine _rotatorCoroutine;

	protected virtual void OnDisable()
	{
		if(_rotatorCoroutine != null)
			StopCoroutine(_rotatorCoroutine);
	}

	public virtual void Rotate(Vector2 direction)
	{
		if(_rotatorCoroutine != null)
			StopCoroutine(_rotatorCoroutine);

		transform.Rotate(Camera.main.transform.up, -direction.x * _speed * Time.deltaTime, Space.World);
        transform.Rotate(Camera.main.transform.right, direction.y * _speed * Time.deltaTime, Space.World);
		
		OnRotated(direction.magnitude);
    }
    
    public virtual void InertialRotate(Vector2 direction)
	{
		if(_rotatorCoroutine != null)
			StopCoroutine(_rotatorCoroutine);
		
		if(gameObject.activeInHierarchy)
			_rotatorCoroutine = StartCoroutine(Rotator(direction));
    }

	private IEnumerator Rotator(Vector2 direction)
	{
		// Speed starts at a quarter of the fling length: a length of 200 gives 50, which is above
		// 40, so the fast-rotation event fires.
		float magnitude = direction.magnitude / 4;

		if(magnitude > 40) _onFastRotated?.Invoke();

		Vector2 directionNormalized = direction.normalized;

		// Speed drops by the acceleration each frame, so the loop ends only when that value is
		// positive; starting at 50 with a step of 0.5 it runs 100 frames.
		while(magnitude > 0.1f)
		{
			transform.Rotate(Camera.main.transform.right, directionNormalized.y * magnitude * _speed * Time.deltaTime, Space.World);
			transform.Rotate(Camera.main.transform.up, -directionNormalized.x * magnitude * _speed * Time.deltaTime, Space.World);
			magnitude -= _acceleration;

			OnRotated(magnitude);
			
			yield return null;
		}

		_rotatorCoroutine = null;

		OnRotated(0);
	}

	protected virtual void OnRotated(float magintude)
	{

	}
}

using System;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using Universe.States;
using Zenject;

/// <summary>
/// The main camera's controller, on the camera object whose parent is the viewport rig the states
/// move. It starts riding (the idle spin round the world centre) and flies freely after the first
/// movement or look; it pivots on what NavigationManager asks for, follows what an ICamFollowable
/// asks for, flies to what WorldManager asks for (a double tap) and goes inside the Earth's look
/// when the Earth is tapped. Leaving a ride or a pivot is announced by the static events.
/// </summary>
public class CameraController : MonoBehaviour
{
    public static event Action<bool> OnRideActiveChanged;
    public static event Action<GameObject> OnPivoted;
    public static event Action<GameObject> OnUnpivoted;

    public CameraControllerData camData = new CameraControllerData();
    public CinemachineVirtualCamera followObjectCamera;
    public CinemachineSmoothPath cinemachineSmoothPath;
    public CinemachineDollyCart cinemachineDollyCart;
    public GameObject windEffect;
    /// <summary>
    /// The particles shown while the camera looks from inside.
    /// </summary>
    public CamVFX insideEffect;
    /// <summary>
    /// Degrees per second of the turn round the world centre, per unit of direction.
    /// </summary>
    public float rAWCSpeed = 10f;

    [Inject(Id = "Movement")] public IValueInput<Vector2> movementInput;
    [Inject(Id = "Look")] public IValueInput<Vector2> lookInput;
    [Inject(Id = "Zoom")] public IValueInput<float> zoomInput;
    /// <summary>
    /// Shown while the camera rides; it ends the ride as a movement or look does.
    /// </summary>
    [Inject(Id = "CamRideExit")] private readonly Button _rideExitButton;

    public Camera camera { get; private set; }
    public Transform viewport { get; private set; }

    private readonly StateMachine _stateMachine = new StateMachine();
    private GameObject _pivotedObject;
    private bool _forceUpword;

    private void Awake()
    {
        camera = GetComponent<Camera>();
        viewport = transform.parent;
    }

    private void OnEnable()
    {
        NavigationManager.OnPivotNeed += Pivot;
        ICamFollowable.OnFollowNeed += Follow;
        ICamFollowable.OnUnfollowNeed += Unfollow;
        WorldManager.OnMoveToObjectNeed += MoveTo;
        EarthController.OnClicked += LookInside;
    }

    private void OnDisable()
    {
        NavigationManager.OnPivotNeed -= Pivot;
        ICamFollowable.OnFollowNeed -= Follow;
        ICamFollowable.OnUnfollowNeed -= Unfollow;
        WorldManager.OnMoveToObjectNeed -= MoveTo;
        EarthController.OnClicked -= LookInside;
    }

    private void Start()
    {
        _stateMachine.Initialize(new CameraRide(this));
        _rideExitButton.onClick.AddListener(OnRideEnd);
        _rideExitButton.gameObject.SetActive(true);
        OnRideActiveChanged?.Invoke(true);
    }

    private void Update()
    {
        _stateMachine.CurrentState?.Update();
    }

    /// <summary>
    /// While forced, the view keeps world up as its up: the roll is taken out, the direction kept.
    /// </summary>
    private void LateUpdate()
    {
        if (!_forceUpword || Mathf.Abs(Vector3.Dot(viewport.forward, Vector3.up)) > 0.999f)
            return;

        viewport.rotation = Quaternion.LookRotation(viewport.forward, Vector3.up);
    }

    public void SetForceUpword(bool value)
    {
        _forceUpword = value;
    }

    public void SetFreeMoving()
    {
        SetState(new CameraFreeMoving(this));
    }

    public void Unpivot(GameObject pivotObject)
    {
        SetFreeMoving();
    }

    public void OnRideEnd()
    {
        SetFreeMoving();
    }

    public void OnAutoMoveEnd()
    {
        SetFreeMoving();
    }

    public void OnMovedToObject()
    {
        SetFreeMoving();
    }

    private void Pivot(GameObject pivotObject)
    {
        SetState(new CameraPivoted(this, pivotObject.transform));
        _pivotedObject = pivotObject;
        OnPivoted?.Invoke(pivotObject);
    }

    private void Follow(Transform target)
    {
        SetState(new CameraFollowing(this, target, target));
    }

    private void Unfollow()
    {
        if (_stateMachine.CurrentState is CameraFollowing)
            SetFreeMoving();
    }

    private void MoveTo(GameObject target)
    {
        SetState(new MoveToObject(this, target));
    }

    private void LookInside(EarthController earth)
    {
        SetState(new CameraInside(this, earth.Planet.transform));
        insideEffect.On();
        insideEffect.StartEmit();
    }

    private void SetState(CameraState state)
    {
        if (_stateMachine.CurrentState is CameraInside)
            insideEffect.Off();

        bool wasRiding = _stateMachine.CurrentState is CameraRide;
        GameObject unpivoted = _pivotedObject;
        _pivotedObject = null;

        _stateMachine.ChangeState(state);

        if (wasRiding)
        {
            _rideExitButton.gameObject.SetActive(false);
            OnRideActiveChanged?.Invoke(false);
        }
        if (unpivoted != null)
            OnUnpivoted?.Invoke(unpivoted);
    }
}

using System;
using Components;
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;

/// <summary>
/// Coordinates the 3D world: it turns the raycasts InputManager reports into world actions (taps
/// on media panels and other objects, a double tap that flies the camera to the object, a press
/// and drag that turns what was pressed), relays the
/// camera's pivots on media, and keeps the star systems' CameraData snapshot up to date. Instance
/// is set in Awake.
/// </summary>
public class WorldManager : MonoBehaviour
{
    public static WorldManager Instance { get; private set; }

    public static event Action<GameObject> OnMediaClicked;
    public static event Action<GameObject> OnPivotNeed;
    public static event Action<GameObject> OnMoveToObjectNeed;
    public static event Action<GameObject> OnMediaPivoted;
    public static event Action<GameObject> OnMediaUnpivoted;
    public static event Action<StarsAlignmentData> OnStarsPositionSetNeed;
    public static event Action OnStarsPositionResetNeed;

    /// <summary>
    /// The shape the star systems arrange stars into while it is active.
    /// </summary>
    public StarsAlignmentData starsAlignmentData = new StarsAlignmentData();

    private bool _isFeedSwapingModeActive;
    private InertialRotator _rotatedObject;
    private World _cameraDataWorld;
    private Entity _cameraDataEntity;

    private void Awake()
    {
        Instance = this;
    }

    private void OnEnable()
    {
        InputManager.OnClickRaycasted += OnObjectClicked;
        InputManager.OnDoubleClickRaycasted += OnObjectDoubleClicked;
        InputManager.OnContactRaycasted += OnObjectContacted;
        InputManager.OnDraged += RotateContactedObject;
        InputManager.OnSwapFinished += ReleaseContactedObject;
        NavigationManager.OnPivoted += OnPivoted;
        NavigationManager.OnUnpivoted += OnUnpivoted;
    }

    private void OnDisable()
    {
        InputManager.OnClickRaycasted -= OnObjectClicked;
        InputManager.OnDoubleClickRaycasted -= OnObjectDoubleClicked;
        InputManager.OnContactRaycasted -= OnObjectContacted;
        InputManager.OnDraged -= RotateContactedObject;
        InputManager.OnSwapFinished -= ReleaseContactedObject;
        NavigationManager.OnPivoted -= OnPivoted;
        NavigationManager.OnUnpivoted -= OnUnpivoted;
    }

    private void Start()
    {
        WriteCameraData();
    }

    /// <summary>
    /// Before the star systems run in this frame, so a panel hidden in Update by the camera's
    /// distance is not turned back from its star by the last frame's pose.
    /// </summary>
    private void Update()
    {
        WriteCameraData();
    }

    /// <summary>
    /// Back on the world view, drags steer the world again.
    /// </summary>
    public void ComeBackToMainPage()
    {
        RuntimeData.RaycastEnabled = true;
    }

    /// <summary>
    /// While a page covers the world, drags on it do not steer the world behind.
    /// </summary>
    public void GoOutFromMainPage()
    {
        RuntimeData.RaycastEnabled = false;
    }

    /// <summary>
    /// While the feed swaps across the view, the star systems neither hide stars nor report them.
    /// </summary>
    public void FeedSwapingModeSetActive(bool isActive)
    {
        _isFeedSwapingModeActive = isActive;
    }

    /// <summary>
    /// In the free-flying world a first tap on a media panel brings the camera to it (pivot) and a
    /// tap on the pivoted panel opens it; in the swiping feed and while riding a tap opens it at
    /// once.
    /// </summary>
    private void OnObjectClicked(GameObject obj)
    {
        var clickable = obj.GetComponentInParent<IClickable>();
        if (clickable != null)
        {
            clickable.OnObjectClicked();
            return;
        }

        if (obj.TryGetComponent(out WorldMedia _))
        {
            if (obj == RuntimeData.PivotedObject || RuntimeData.IsMediasSwapingAnimationActive || RuntimeData.GameMode)
                OnMediaClicked?.Invoke(obj);
            else
                OnPivotNeed?.Invoke(obj);
            return;
        }

        var planet = obj.GetComponentInParent<PlanetController>();
        if (planet != null)
            planet.OnClick();
    }

    private void OnObjectDoubleClicked(GameObject obj)
    {
        OnMoveToObjectNeed?.Invoke(obj);
    }

    private void OnObjectContacted(GameObject obj)
    {
        _rotatedObject = obj.GetComponentInParent<InertialRotator>();
    }

    private void RotateContactedObject(Vector2 delta)
    {
        if (_rotatedObject != null)
            _rotatedObject.Rotate(delta);
    }

    /// <summary>
    /// On release the pressed object coasts on with the last movement.
    /// </summary>
    private void ReleaseContactedObject(Vector2 lastDelta)
    {
        if (_rotatedObject != null)
            _rotatedObject.InertialRotate(lastDelta);
        _rotatedObject = null;
    }

    private void OnPivoted(GameObject obj)
    {
        OnMediaPivoted?.Invoke(obj);
    }

    private void OnUnpivoted(GameObject obj)
    {
        OnMediaUnpivoted?.Invoke(obj);
    }

    /// <summary>
    /// Stars count as in view between the near plane and the star-to-media distance, inside the
    /// camera's field of view. The singleton is made again when the default world is replaced
    /// (logout).
    /// </summary>
    private void WriteCameraData()
    {
        var world = World.DefaultGameObjectInjectionWorld;
        var camera = Camera.main;
        if (world == null || !world.IsCreated || camera == null)
            return;

        var entityManager = world.EntityManager;
        if (_cameraDataWorld != world)
        {
            _cameraDataEntity = entityManager.CreateEntity(typeof(CameraData));
            _cameraDataWorld = world;
        }

        var cameraTransform = camera.transform;
        entityManager.SetComponentData(_cameraDataEntity, new CameraData
        {
            position = ToFloat3(cameraTransform.position),
            forward = ToFloat3(cameraTransform.forward),
            up = ToFloat3(cameraTransform.up),
            nearClipping = camera.nearClipPlane,
            farClipping = Scriptables.Settings.Instance.StarToImageTransformationDistance,
            fieldOfView = camera.fieldOfView,
            isMediasSwapingAnimationActive = _isFeedSwapingModeActive
        });
    }

    private static float3 ToFloat3(Vector3 vector) => new float3(vector.x, vector.y, vector.z);
}

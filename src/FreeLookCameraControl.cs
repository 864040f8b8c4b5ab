/*
 * Feeds Cinemachine free-look axes from touch drags by acting as its axis input provider. Press,
 * position and delta actions are built for the first two touches. A press that does not land on
 * GUI makes that finger's delta the active source, a release clears it only if that finger was the
 * source, and Update samples the source each frame for GetAxisValue.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;

public class FreeLookCameraControl : MonoBehaviour, AxisState.IInputAxisProvider
{
    [SerializeField] private CinemachineFreeLook _cinemachineFreeLook;
    private InputAction _touch1;
    private InputAction _touch2;
    private InputAction _touchPos1;
    private InputAction _touchPos2;
    private InputAction _touchDelta1;
    private InputAction _touchDelta2;
    private InputAction _deltaActiveAction;
    private Vector2 _delta;
    /// <summary>
    /// Actions are created once here and only enabled in OnEnable, since an InputAction reads
    /// nothing until enabled.
    /// </summary>
    private void Awake()
    {
        _touch1 = new InputAction(type: InputActionType.Button, binding: "<Touchscreen>/touch0/press");
        _touch2 = new InputAction(type: InputActionType.Button, binding: "<Touchscreen>/touch1/press");
        _touchPos1 = new InputAction(type: InputActionType.Value, binding: "<Touchscreen>/touch0/position", expectedControlType: "Vector2");
        _touchPos2 = new InputAction(type: InputActionType.Value, binding: "<Touchscreen>/touch1/position", expectedControlType: "Vector2");
        _touchDelta1 = new InputAction(type: InputActionType.Value, binding: "<Touchscreen>/touch0/delta", expectedControlType: "Vector2");
        _touchDelta2 = new InputAction(type: InputActionType.Value, binding: "<Touchscreen>/touch1/delta", expectedControlType: "Vector2");
    }
    private void Update()
    {
        // With no finger dragging, the axes read zero rather than the last delta.
        if (_deltaActiveAction != null)
        {
            _delta = _deltaActiveAction.ReadValue<Vector2>();
        }
        else
        {
            _delta = Vector2.zero;
        }
    }
    private void OnEnable()
    {
        _touch1.Enable();
        _touch2.Enable();
        _touchPos1.Enable();
        _touchPos2.Enable();
        _touchDelta1.Enable();
        _touchDelta2.Enable();
        _touch1.performed += OnTouch1Started;
        _touch2.performed += OnTouch2Started;
        _touch1.canceled += OnTouch1Canceled;
        _touch2.canceled += OnTouch2Canceled;
    }
    private void OnDisable()
    {
        _touch1.Disable();
        _touch2.Disable();
        _touchPos1.Disable();
        _touchPos2.Disable();
        _touchDelta1.Disable();
        _touchDelta2.Disable();
        _touch1.performed -= OnTouch1Started;
        _touch2.performed -= OnTouch2Started;
        _touch1.canceled -= OnTouch1Canceled;
        _touch2.canceled -= OnTouch2Canceled;
    }
    public float GetAxisValue(int axis)
    {
        // Update stops while disabled, so the stored delta could be stale; returning zero keeps
        // the camera still.
        if (enabled)
        {
            // Axis 0 is horizontal and 1 vertical; any other index gets zero.
            return axis switch
            {
                0 => _delta.x,
                1 => _delta.y,
                _ => 0,
            };
        }
        return 0;
    }
    private void OnTouch1Started(InputAction.CallbackContext context)
    {
        var touchPosition = _touchPos1.ReadValue<Vector2>();
        // Touches starting over GUI leave the camera alone so buttons can be pressed without
        // turning the view; a later off-GUI press of the other finger takes over the source.
        if (!InputUtility.IsGUIOverScreenPoint(touchPosition))
        {
            _deltaActiveAction = _touchDelta1;
        }
    }
    private void OnTouch2Started(InputAction.CallbackContext context)
    {
        var touchPosition = _touchPos2.ReadValue<Vector2>();
        if (!InputUtility.IsGUIOverScreenPoint(touchPosition))
        {
            _deltaActiveAction = _touchDelta2;
        }
    }
    private void OnTouch1Canceled(InputAction.CallbackContext context)
    {
        // Releasing a finger that is not the source leaves the other finger's drag running.
        if (_deltaActiveAction == _touchDelta1)
        {
            _deltaActiveAction = null;
        }
    }
    private void OnTouch2Canceled(InputAction.CallbackContext context)
    {
        if (_deltaActiveAction == _touchDelta2)
        {
            _deltaActiveAction = null;
        }
    }
}

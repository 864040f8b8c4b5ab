/*
 * Turns Input System actions and on-screen stick events into static events and into the two
 * injected value inputs for movement and look. Awake creates the Input asset and wires the Move
 * and Look start and cancel callbacks; OnEnable enables the asset and subscribes the other
 * handlers, and OnDisable removes them again. Update pushes Move and Look values each frame while
 * those actions are active. Click, double click, contact and hold are gated by the raycast
 * counter, then by a UI hit test, then by a physics raycast from the main camera. Pinch zoom runs
 * as a coroutine between DoubleTouch start and cancel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

public class InputManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awoken instance is the one other code reaches.
    /// </summary>
    public static InputManager Instance { get; private set; }
    /// <summary>
    /// The counter starts at 0, so raycasts are enabled at first. Enable and disable calls have to
    /// balance: after two DisableRaycast calls (-2), two EnableRaycast calls are needed before this
    /// is true again.
    /// </summary>
    public bool IsRaycastEnabled => _raycastCondition >= 0;
    public static event Action<bool> OnContactInteracted;
    /// <summary>
    /// The array holds the midpoint first, then the first and second touch positions.
    /// </summary>
    public static event Action<Vector2[]> OnZoomStart;
    /// <summary>
    /// For touch this is the change in finger distance since the last frame, positive when the
    /// fingers spread; for the mouse it is the raw scroll value.
    /// </summary>
    public static event Action<float> OnZoomEnter;
    public static event Action OnZoomEnd;
    public static event Action<GameObject> OnClickRaycasted;
    public static event Action<GameObject> OnDoubleClickRaycasted;
    public static event Action<GameObject> OnContactRaycasted;
    public static event Action<Vector2> OnDraged;
    /// <summary>
    /// Receives the pointer position at release minus the position stored in LateUpdate of the
    /// previous frame.
    /// </summary>
    public static event Action<Vector2> OnSwapFinished;
    public static event Action OnHolded;
    public static event Action OnHoldCanceled;
    /// <summary>
    /// Angle in degrees that two touch deltas must exceed before a frame counts as a pinch.
    /// </summary>
    [SerializeField] private float _zoomMinAngle = 60f;
    [SerializeField] private float _pressAndHoldDuration = 1f;
    [SerializeField] private StickController _movementStick;
    [SerializeField] private StickController _lookStick;
    [SerializeField] private MixedStickController _mixedStick;
    /// <summary>
    /// Zenject fills these by id. The stick methods cast them to ValueInput&lt;Vector2&gt;, so the
    /// bound instance must be of that type; otherwise the cast yields null and the call throws.
    /// </summary>
    [Inject(Id = "Movement")] private readonly IValueInput<Vector2> _movementInput;
    [Inject(Id = "Look")] private readonly IValueInput<Vector2> _lookInput;
    /// <summary>
    /// Set by the Move and Look start and cancel callbacks; Update forwards values only while these
    /// are true.
    /// </summary>
    private bool _isMoweActive;
    private bool _isLookActive;    
    private Input _input;
    private int _raycastCondition;
    private Coroutine _touchZoomCoroutine;
    /// <summary>
    /// Pointer position at the end of the last frame, written in LateUpdate and read by
    /// ContactCanceled.
    /// </summary>
    private Vector2 _pointerLastPos;
    /// <summary>
    /// Makes OnHoldCanceled fire only after an OnHolded that got past the raycast gate.
    /// </summary>
    private bool _isHolded;
    
    private void Awake()
    {
        Instance = this;
        // Must be created here because OnEnable uses it, and Unity calls Awake before OnEnable.
        _input = new Input();
        // Only start and cancel are handled as events. Ongoing values are read in Update so that
        // the shift boost and the right-button check apply on every frame.
        _input.Player.Move.started += context =>
        {
            _isMoweActive = true;
            MovementStickStart(context.ReadValue<Vector2>());
        };
        _input.Player.Move.canceled += context =>
        {
            _isMoweActive = false;
            MovementStickCancel(context.ReadValue<Vector2>());
        };
        _input.Player.Look.started += context =>
        {
            _isLookActive = true;
            LookStickStart(context.ReadValue<Vector2>());
        };
        _input.Player.Look.canceled += context =>
        {
            _isLookActive = false;
            LookStickCancel(context.ReadValue<Vector2>());
        };
    }

    private void Update()
    {
        // Keyboard and mouse movement and look pause during the swap animation or when page 0 is
        // not shown. On-screen stick events call the same methods directly, so they are not paused
        // by this check.
        if (RuntimeData.IsMediasSwapingAnimationActive || RuntimeData.CurrentPage != 0)
        {
            return;
        }
        Vector2 value = _input.Player.Move.ReadValue<Vector2>();

        // Holding shift scales the move vector, so (0,1) becomes (0,5). With no keyboard present
        // this counts as not pressed.
        if (Keyboard.current?.shiftKey.isPressed ?? false)
        {
            value *= 5f;
        }
        
        if (_isMoweActive)
        {
            MovementStickPerform(value);
        }

        if (_isLookActive)
        {
            // With a mouse, look follows only while the right button is held. Without a mouse, for
            // example on touch, look values are passed on every frame.
            if(Mouse.current != null)
            {
                if (Mouse.current.rightButton.isPressed)
                {
                    LookStickPerform(_input.Player.Look.ReadValue<Vector2>());
                }
            }
            else
            {
                LookStickPerform(_input.Player.Look.ReadValue<Vector2>());
            }
        }
        
    }

    private void LateUpdate()
    {
        // LateUpdate runs after every Update, so when the next contact cancel arrives this still
        // holds the previous frame's position.
        _pointerLastPos = _input.Player.Position.ReadValue<Vector2>();
    }

    private void OnEnable()
    {
        _input.Enable();
        // Each handler added here has a matching removal in OnDisable. Keep the two lists in step,
        // or handlers pile up over repeated enable and disable cycles.
        _input.Player.Click.performed += ClickPerformed;
        _input.Player.DoubleClick.performed += DoubleClickPerformed;
        _input.Player.DoubleTouch.started += TouchZoomStarted;
        _input.Player.DoubleTouch.canceled += TouchZoomEnded;
        _input.Player.MouseScroll.performed += MouseScrollZoomPerformed;
        _input.Player.Contact.performed += ContactPerformed;
        _input.Player.Contact.canceled += ContactCanceled;
        _input.Player.Drag.performed += DragPerformed;
        _input.Player.Hold.performed += HoldPerformed;
        _input.Player.Hold.canceled += HoldCanceled;        
        
        _movementStick.OnStart += MovementStickStart;
        _movementStick.OnEnter += MovementStickPerform;
        _movementStick.OnEnd += MovementStickCancel;

        _lookStick.OnStart += LookStickStart;
        _lookStick.OnEnter += LookStickPerform;
        _lookStick.OnEnd += LookStickCancel;
        
        // The mixed stick's main axis drives look and its front axis drives movement, using the
        // same handlers as the separate sticks.
        _mixedStick.OnStart += LookStickStart;
        _mixedStick.OnEnter += LookStickPerform;
        _mixedStick.OnEnd += LookStickCancel;
        _mixedStick.OnFrontStart += MovementStickStart;
        _mixedStick.OnFrontEnter += MovementStickPerform;
        _mixedStick.OnFrontEnd += MovementStickCancel;
    }

    private void OnDisable()
    {
        _input.Disable();
        _input.Player.Click.performed -= ClickPerformed;
        _input.Player.DoubleClick.performed -= DoubleClickPerformed;
        _input.Player.DoubleTouch.started -= TouchZoomStarted;
        _input.Player.DoubleTouch.canceled -= TouchZoomEnded;
        _input.Player.MouseScroll.performed -= MouseScrollZoomPerformed;
        _input.Player.Contact.performed -= ContactPerformed;
        _input.Player.Contact.canceled -= ContactCanceled;
        _input.Player.Drag.performed -= DragPerformed;
        _input.Player.Hold.performed -= HoldPerformed;
        _input.Player.Hold.canceled -= HoldCanceled;
        
        _movementStick.OnStart -= MovementStickStart;
        _movementStick.OnEnter -= MovementStickPerform;
        _movementStick.OnEnd -= MovementStickCancel;

        _lookStick.OnStart -= LookStickStart;
        _lookStick.OnEnter -= LookStickPerform;
        _lookStick.OnEnd -= LookStickCancel;
        
        _mixedStick.OnStart -= LookStickStart;
        _mixedStick.OnEnter -= LookStickPerform;
        _mixedStick.OnEnd -= LookStickCancel;
        _mixedStick.OnFrontStart -= MovementStickStart;
        _mixedStick.OnFrontEnter -= MovementStickPerform;
        _mixedStick.OnFrontEnd -= MovementStickCancel;
    }

    /// <summary>
    /// Casts a UI ray through the current EventSystem and returns the first hit in its sorted
    /// results, or null when nothing is hit. EventSystem.current must exist.
    /// </summary>
    public GameObject GUIFromPosition(Vector2 pos)
    {
        PointerEventData data = new PointerEventData(EventSystem.current)
        {
            position = pos
        };

        List<RaycastResult> res = new List<RaycastResult>();
        EventSystem.current.RaycastAll(data, res);

        return res.Count > 0
            ? res[0].gameObject
            : null;
    }

    public bool IsGUIOnPosition(Vector2 pos)
    {
        return GUIFromPosition(pos) != null;
    }

    public void EnableRaycast()
    {
        _raycastCondition++;
    }

    public void DisableRaycast()
    {
        _raycastCondition--;
    }

    private void TouchZoomStarted(InputAction.CallbackContext content)
    {
        // Example: touches at (100,200) and (300,400) give a midpoint of (200,300).
        Vector2 pos1 = _input.Player.TouchPos1.ReadValue<Vector2>();
        Vector2 pos2 = _input.Player.TouchPos2.ReadValue<Vector2>();
        Vector2 midPos = (pos1 + pos2) / 2;
        OnZoomStart?.Invoke(new Vector2[] { midPos, pos1, pos2 });
        // Kept so TouchZoomEnded can stop this loop.
        _touchZoomCoroutine = StartCoroutine(TouchZoomPerformed());
    }

    private IEnumerator TouchZoomPerformed()
    {
        while (true)
        {
            Vector2 delta1 = _input.Player.TouchDelta1.ReadValue<Vector2>();
            Vector2 delta2 = _input.Player.TouchDelta2.ReadValue<Vector2>();
            // Vector2.Angle gives 0 to 180. Fingers moving apart or together give angles near 180.
            // A two-finger pan in one direction gives angles near 0 and, with the default 60, is
            // ignored.
            float deltaAngle = Vector2.Angle(delta1, delta2);
            if (deltaAngle > _zoomMinAngle)
            {
                Vector2 pos1 = _input.Player.TouchPos1.ReadValue<Vector2>();
                Vector2 pos2 = _input.Player.TouchPos2.ReadValue<Vector2>();
                // The previous frame's distance is rebuilt by subtracting the deltas. With pos1
                // (0,0), pos2 (100,0), delta1 (-5,0) and delta2 (5,0), the old distance is 90 and
                // the new one is 100, giving +10.
                float distanceDelta = (Vector2.Distance(pos1, pos2) - Vector2.Distance(pos1 - delta1, pos2 - delta2));
                OnZoomEnter?.Invoke(distanceDelta);
            }

            // Checks once per frame until TouchZoomEnded stops it.
            yield return null;
        }
    }

    private void TouchZoomEnded(InputAction.CallbackContext content)
    {
        StopCoroutine(_touchZoomCoroutine);
        OnZoomEnd?.Invoke();
    }

    private void MouseScrollZoomPerformed(InputAction.CallbackContext content)
    {
        // The scroll value is forwarded unscaled through the same event that touch zoom uses.
        float value = content.ReadValue<float>();
        OnZoomEnter?.Invoke(value);
    }
    
    private void ZoomPerformed()
    {
    }

    private void HoldPerformed(InputAction.CallbackContext content)
    {
        // While raycasts are disabled a hold is dropped, and _isHolded stays false so the later
        // cancel sends nothing.
        if (_raycastCondition < 0)
        {
            return;
        }
        
        OnHolded?.Invoke();
        _isHolded = true;
    }
    
    private void HoldCanceled(InputAction.CallbackContext content)
    {
        if (_isHolded)
        {
            OnHoldCanceled?.Invoke();
            _isHolded = false;
        }
        
    }

    private void ContactPerformed(InputAction.CallbackContext content)
    {
        // Sent before any gating, even over UI; ContactCanceled sends the matching false.
        OnContactInteracted?.Invoke(true);
        
        // With raycasts disabled, only game mode still reacts: UI under the pointer blocks it, and
        // the ray hits the Earth layer alone.
        if (_raycastCondition < 0)
        {
            if (RuntimeData.GameMode)
            {
                Vector2 clickPos = _input.Player.Position.ReadValue<Vector2>();
                if (IsGUIOnPosition(clickPos))
                {
                    return;
                }

                const string layer = "Earth"; 
                // Builds a mask for a single layer; for example, layer index 8 gives 256.
                int layerMask = 1 << LayerMask.NameToLayer(layer);
                if (Physics.Raycast(Camera.main.ScreenPointToRay(clickPos), out RaycastHit hit,
                    Scriptables.Settings.Instance.RaycastLenght, layerMask))
                {
                    OnContactRaycasted?.Invoke(hit.collider.gameObject);
                }
            }
            return;
        }
        // Normal path: UI under the pointer blocks the contact; otherwise the ray tests every
        // layer except Default.
        Vector2 pos = _input.Player.Position.ReadValue<Vector2>();
        if (IsGUIOnPosition(pos))
        {
            return;
        }
        ContactRaycast(pos);
    }

    private void ContactCanceled(InputAction.CallbackContext content)
    {
        OnContactInteracted?.Invoke(false);
        // The pointer's last per-frame movement. For example, a last position of (200,300) and a
        // release at (260,300) give (60,0).
        Vector2 startDirecton = _input.Player.Position.ReadValue<Vector2>() - _pointerLastPos;
        OnSwapFinished?.Invoke(startDirecton);
    }

    private void DragPerformed(InputAction.CallbackContext content)
    {
        OnDraged?.Invoke(content.ReadValue<Vector2>());
    }

    private void ClickPerformed(InputAction.CallbackContext content)
    {
        // With raycasts disabled, game mode clicks hit the WorldMedia layer only. The GetType
        // check accepts an exact WorldMediaObjectController and rejects subclasses, which
        // TryGetComponent alone would accept.
        if (_raycastCondition < 0)
        {
            if (RuntimeData.GameMode)
            {
                Vector2 clickPos = _input.Player.Position.ReadValue<Vector2>();
                if (IsGUIOnPosition(clickPos))
                {
                    return;
                }
                
                const string layer = "WorldMedia"; 
                int layerMask = 1 << LayerMask.NameToLayer(layer);
                if (Physics.Raycast(Camera.main.ScreenPointToRay(clickPos), out RaycastHit hit,
                    Scriptables.Settings.Instance.RaycastLenght, layerMask) &&
                    hit.collider.gameObject.TryGetComponent(out WorldMediaObjectController wmoc) && 
                    wmoc.GetType() == typeof(WorldMediaObjectController))
                {
                    OnClickRaycasted?.Invoke(hit.collider.gameObject);
                }
            }
            return;
        }
        Vector2 pos = _input.Player.Position.ReadValue<Vector2>();
        if (IsGUIOnPosition(pos))
        {
            return;
        }
        ClickRaycast(pos);
    }

    private void DoubleClickPerformed(InputAction.CallbackContext content)
    {
        // Double click has no game-mode path, so it is dropped whenever raycasts are disabled.
        if (_raycastCondition < 0)
        {
            return;
        }
        Vector2 pos = _input.Player.Position.ReadValue<Vector2>();
        if (IsGUIOnPosition(pos))
        {
            return;
        }
        DoubleClickRaycast(pos);
    }

    private void DoubleClickRaycast(Vector2 screenPoint)
    {
        Ray ray = Camera.main.ScreenPointToRay(screenPoint);
        // There is no layer mask, so unlike a single click this can also hit objects on Default.
        if (Physics.Raycast(ray, out RaycastHit hit, Scriptables.Settings.Instance.RaycastLenght))
        {
            OnDoubleClickRaycasted?.Invoke(hit.collider.gameObject);
        }
    }

    private void ClickRaycast(Vector2 screenPoint)
    {
        // Objects on Default therefore never raise OnClickRaycasted.
        int layerMask = LayerMask.GetMask("Default");
        layerMask = ~layerMask; // exclude layers

        Ray ray = Camera.main.ScreenPointToRay(screenPoint);
        if (Physics.Raycast(ray, out RaycastHit hit, Scriptables.Settings.Instance.RaycastLenght, layerMask))
        {
            OnClickRaycasted?.Invoke(hit.collider.gameObject);
        }
    }
    
    /// <summary>
    /// Uses the same mask as ClickRaycast but reports the hit through OnContactRaycasted.
    /// </summary>
    private void ContactRaycast(Vector2 screenPoint)
    {
        int layerMask = LayerMask.GetMask("Default");
        layerMask = ~layerMask; // exclude layers

        Ray ray = Camera.main.ScreenPointToRay(screenPoint);
        if (Physics.Raycast(ray, out RaycastHit hit, Scriptables.Settings.Instance.RaycastLenght, layerMask))
        {
            OnContactRaycasted?.Invoke(hit.collider.gameObject);
        }
    }

    /// <summary>
    /// The Move action and both sticks all call these, so their Start, Perform and Cancel calls
    /// interleave on one shared input object.
    /// </summary>
    private void MovementStickStart(Vector2 value)
    {
        (_movementInput as ValueInput<Vector2>).Start(value);
    }
    
    private void MovementStickPerform(Vector2 value)
    {
        (_movementInput as ValueInput<Vector2>).Perform(value);
    }

    private void MovementStickCancel(Vector2 value)
    {
        (_movementInput as ValueInput<Vector2>).Cancel(value);
    }
    
    private void LookStickStart(Vector2 value)
    {
        (_lookInput as ValueInput<Vector2>).Start(value);
    }
    
    private void LookStickPerform(Vector2 value)
    {
        (_lookInput as ValueInput<Vector2>).Perform(value);
    }

    private void LookStickCancel(Vector2 value)
    {
        (_lookInput as ValueInput<Vector2>).Cancel(value);
    }
}

/*
 * Turns pinch gestures and mouse wheel movement into one zoom value published through the injected
 * input. Ten touch slots each have a press, a position and a delta action. A press adds its slot
 * to the tracked fingers, unless it lands over GUI or two fingers are already tracked, and a
 * release removes it. Any delta from a tracked finger measures how the distance between the two
 * tracked fingers changed. Wheel movement is passed through unchanged. The actions are created in
 * field initializers, wired in Awake, and enabled or disabled together with the component.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using UnityEngine.InputSystem;

public class ZoomInputHandler : MonoBehaviour
{
    /// <summary>
    /// The three arrays share slot numbering, so index i of each refers to the same touch.
    /// </summary>
    readonly InputAction[] _touch = {
        new InputAction(type: InputActionType.Button, binding: "<Touchscreen>/touch0/press"),
        new InputAction(type: InputActionType.Button, binding: "<Touchscreen>/touch1/press"),
        new InputAction(type: InputActionType.Button, binding: "<Touchscreen>/touch2/press"),
        new InputAction(type: InputActionType.Button, binding: "<Touchscreen>/touch3/press"),
        new InputAction(type: InputActionType.Button, binding: "<Touchscreen>/touch4/press"),
        new InputAction(type: InputActionType.Button, binding: "<Touchscreen>/touch5/press"),
        new InputAction(type: InputActionType.Button, binding: "<Touchscreen>/touch6/press"),
        new InputAction(type: InputActionType.Button, binding: "<Touchscreen>/touch7/press"),
        new InputAction(type: InputActionType.Button, binding: "<Touchscreen>/touch8/press"),
        new InputAction(type: InputActionType.Button, binding: "<Touchscreen>/touch9/press"),
    };
    readonly InputAction[] _touchPos = {
        new InputAction(binding: "<Touchscreen>/touch0/position", expectedControlType: "Vector2"),
        new InputAction(binding: "<Touchscreen>/touch1/position", expectedControlType: "Vector2"),
        new InputAction(binding: "<Touchscreen>/touch2/position", expectedControlType: "Vector2"),
        new InputAction(binding: "<Touchscreen>/touch3/position", expectedControlType: "Vector2"),
        new InputAction(binding: "<Touchscreen>/touch4/position", expectedControlType: "Vector2"),
        new InputAction(binding: "<Touchscreen>/touch5/position", expectedControlType: "Vector2"),
        new InputAction(binding: "<Touchscreen>/touch6/position", expectedControlType: "Vector2"),
        new InputAction(binding: "<Touchscreen>/touch7/position", expectedControlType: "Vector2"),
        new InputAction(binding: "<Touchscreen>/touch8/position", expectedControlType: "Vector2"),
        new InputAction(binding: "<Touchscreen>/touch9/position", expectedControlType: "Vector2"),
    };
    readonly InputAction[] _touchDelta = {
        new InputAction(binding: "<Touchscreen>/touch0/delta", expectedControlType: "float"),
        new InputAction(binding: "<Touchscreen>/touch1/delta", expectedControlType: "float"),
        new InputAction(binding: "<Touchscreen>/touch2/delta", expectedControlType: "float"),
        new InputAction(binding: "<Touchscreen>/touch3/delta", expectedControlType: "float"),
        new InputAction(binding: "<Touchscreen>/touch4/delta", expectedControlType: "float"),
        new InputAction(binding: "<Touchscreen>/touch5/delta", expectedControlType: "float"),
        new InputAction(binding: "<Touchscreen>/touch6/delta", expectedControlType: "float"),
        new InputAction(binding: "<Touchscreen>/touch7/delta", expectedControlType: "float"),
        new InputAction(binding: "<Touchscreen>/touch8/delta", expectedControlType: "float"),
        new InputAction(binding: "<Touchscreen>/touch9/delta", expectedControlType: "float"),
    };
    [Inject(Id = "Zoom")] readonly IValueInput<float> _input;
    /// <summary>
    /// Holds at most two slot indices in press order; these two define the pinch.
    /// </summary>
    readonly List<int> _activeFingers = new List<int>(2);
    InputAction _mouseScroll;

    private void Awake()
    {
        for (int i = 0; i < _touch.Length; i++)
        {
            // The loop variable is copied because a for loop shares one variable, and each lambda
            // must keep its own slot.
            int index = i;
            _touch[i].performed += context => TouchStarted(index, context);
            _touch[i].canceled += context => TouchCanceled(index, context);
            _touchDelta[i].performed += context => TouchDeltaPerformed(index, context);
        }
        _mouseScroll = new InputAction(binding: "<Mouse>/scroll/y", expectedControlType: "float");
        _mouseScroll.performed += MouseScrollPerformed;
    }
    private void OnEnable()
    {
        // Input is only read while the component is enabled.
        _mouseScroll.Enable();
        foreach (var touch in _touch)
        {
            touch.Enable();
        }
        foreach (var touchPos in _touchPos)
        {
            touchPos.Enable();
        }
        foreach (var touchDalta in _touchDelta)
        {
            touchDalta.Enable();
        }
    }
    private void OnDisable()
    {
        _mouseScroll.Disable();
        foreach (var touch in _touch)
        {
            touch.Disable();
        }
        foreach (var touchPos in _touchPos)
        {
            touchPos.Disable();
        }
        foreach (var touchDalta in _touchDelta)
        {
            touchDalta.Disable();
        }
    }

    /// <summary>
    /// Fires on any tracked finger's movement and measures the two tracked fingers' slots.
    /// </summary>
    private void TouchDeltaPerformed(int index, InputAction.CallbackContext context)
    {
        // Make sure that this touch is active
        if (!(_activeFingers.Contains(index)) || _activeFingers.Count < 2) { return; }

        // Get movement deltas of the two tracked touches
        float delta = 0.0f;
        // Both reads use the tracked slots rather than index, so a move by either finger measures
        // the whole pair.
        var touchDeltaA = _touchDelta[_activeFingers[0]].ReadValue<Vector2>();
        var touchDeltaB = _touchDelta[_activeFingers[1]].ReadValue<Vector2>();

        // Check that touches are moving away from or towards each other
        if (Vector2.Angle(touchDeltaA, touchDeltaB) > 60f)
        {
            var touchPosA = _touchPos[_activeFingers[0]].ReadValue<Vector2>();
            var touchPosB = _touchPos[_activeFingers[1]].ReadValue<Vector2>();

            // Example: fingers at (100,0) and (300,0) moving (-10,0) and (10,0) were 180 apart and
            // are now 200 apart, so the delta is +20; spreading is positive and pinching is
            // negative. When the angle test fails, for instance with both fingers dragging the
            // same way, 0 is still performed.
            delta = Vector2.Distance(touchPosA, touchPosB) - Vector2.Distance(touchPosA - touchDeltaA, touchPosB - touchDeltaB);
        }

        // Perform multitouch scale
        ((ValueInput<float>)_input).Perform(delta);
    }

    private void MouseScrollPerformed(InputAction.CallbackContext context)
    {
        ((ValueInput<float>)_input).Perform(context.ReadValue<float>());
    }

    private void TouchStarted(int index, InputAction.CallbackContext context)
    {
        // Presses over GUI and any third finger are ignored, so a pinch always uses the first two
        // valid fingers.
        if (!InputUtility.IsGUIOverScreenPoint(_touchPos[index].ReadValue<Vector2>()) && _activeFingers.Count < 2)
        {
            _activeFingers.Add(index);
        }
    }

    private void TouchCanceled(int index, InputAction.CallbackContext context)
    {
        // Removing an untracked slot does nothing; after one finger lifts, the next valid press
        // fills the freed place.
        _activeFingers.Remove(index);
    }
}

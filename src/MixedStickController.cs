/*
 * Adds forward and backward movement to a stick control. While the stick is held, each frame emits
 * a vertical vector equal to the direction times _speedMultiplayer. A press within 0.3 s of the
 * last release reverses that direction. Releasing the stick emits a zero vector.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class MixedStickController : StickController
{
    [SerializeField] float _speedMultiplayer = 2f;

    float _lastUpTime;
    float _fronDirection = 1;

    public event Action<Vector2> OnFrontStart;
    public event Action<Vector2> OnFrontEnter;
    public event Action<Vector2> OnFrontEnd;

    protected override void Update()
    {
        base.Update();
        if (m_InProgress)
        {
            OnFrontEnter?.Invoke(new Vector2(0, _fronDirection* _speedMultiplayer));
        }
    }
    public override void OnPointerDown(PointerEventData eventData)
    {
        // Double-tap flip: a release at t=5.0 and a press at t=5.2 change the direction from 1 to
        // -1, so the events carry (0, -2) with the default multiplier.
        if(Time.time - _lastUpTime < 0.3f) _fronDirection *= -1;
        base.OnPointerDown(eventData);
        OnFrontStart?.Invoke(new Vector2(0, _fronDirection*_speedMultiplayer));
    }
    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
    }
    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        OnFrontEnd?.Invoke(Vector2.zero);
        // The release time is recorded after the end event, for the next press's double-tap check.
        _lastUpTime = Time.time;
    }
}

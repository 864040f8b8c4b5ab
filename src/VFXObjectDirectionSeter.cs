/*
 * Feeds this transform's per-frame displacement into the VFX Vector3 property _id. _lastPos holds
 * the previous position, seeded in Start.
 */
using UnityEngine;
using UnityEngine.VFX;

[RequireComponent(typeof(VisualEffect))]
public class VFXObjectDirectionSeter : VFXPropertySeter
{
    private Vector3 _lastPos;

    protected void Start()
    {
        _lastPos = transform.position;
    }

    protected virtual void Update()
    {
        var direction = GetDirection();
        // A zero displacement is skipped so a stationary object keeps its last direction.
        if (direction != Vector3.zero) _visualEffect.SetVector3(_id, direction);
        // Must come after GetDirection; the subclass keeps the same order.
        SetLastPosition();
    }

    protected Vector3 GetDirection()
    {
        return transform.position - _lastPos;
    }

    protected void SetLastPosition()
    {
        _lastPos = transform.position;
    }
}

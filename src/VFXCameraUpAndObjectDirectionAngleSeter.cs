/*
 * Sends the VFX float property _id the signed angle, in degrees around the main camera's forward
 * axis, from the camera's up vector to the object's movement since the last frame.
 */
using UnityEngine;
using UnityEngine.VFX;

[RequireComponent(typeof(VisualEffect))]
public class VFXCameraUpAndObjectDirectionAngleSeter : VFXObjectDirectionSeter
{
    protected override void Update()
    {
        var direction = GetDirection();
        var angle = Vector3.SignedAngle(Camera.main.transform.up, direction, Camera.main.transform.forward);
        // A zero angle, which includes standing still, is skipped so the previous value stays in
        // the effect.
        if (angle != 0) _visualEffect.SetFloat(_id, angle);
        SetLastPosition();
    }
}

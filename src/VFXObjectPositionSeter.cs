/*
 * Writes this transform's world position to the VFX Vector3 property _id every frame.
 */
using UnityEngine;
using UnityEngine.VFX;

[RequireComponent(typeof(VisualEffect))]
public class VFXObjectPositionSeter : VFXPropertySeter
{
    void Update()
    {
        _visualEffect.SetVector3(_id, transform.position);
    }
}

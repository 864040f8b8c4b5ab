/*
 * Writes each rotation magnitude to the controller's material as _Smoothness at a tenth of its
 * value, so 5 gives 0.5.
 */
using UnityEngine;

public class WorldMediaInertialRotator : InertialRotator
{
    [SerializeField] private WorldMediaObjectController _worldMediaObjectController;
    
    protected override void OnRotated(float magintude)
    {
        _worldMediaObjectController.BaseMat.SetFloat("_Smoothness", magintude/10);
    }
}

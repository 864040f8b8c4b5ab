/*
 * Keeps the chosen side of _object exactly _distance above the chosen side of the pivot object by
 * shifting _object vertically by the difference.
 */
using UnityEngine;
namespace Utility.UI
{
    public class DistanceAdjusterFromBottomObject : DistanceAdjusterFromObjectVertical
    {
        public override void AdjustDistance()
        {
            float objectY = GetY(_object, _objectSide);
            float pivotObjectY = GetY(_pivotObject, _pivotObjectSide);
            float currentDist = objectY - pivotObjectY;

            if (currentDist != _distance)
            {
                // Example: object at 120, pivot at 20 and distance 80 give a delta of 20, so the
                // object moves down to leave a gap of 80.
                float deltaDist = currentDist - _distance;
                _object.anchoredPosition -= new Vector2(0, deltaDist);
            }
        }
    }
}

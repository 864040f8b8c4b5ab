/*
 * Keeps the chosen side of _object exactly _distance below the pivot object, in edit mode too, by
 * moving _object by the difference.
 */
using UnityEngine;
namespace Utility.UI
{
    [ExecuteAlways]
    public class DistanceAdjusterFromTopObject : DistanceAdjusterFromObjectVertical
    {
        public override void AdjustDistance()
        {
            var objectY = GetY(_object, _objectSide);
            var pivotObjectY = GetY(_pivotObject, _pivotObjectSide);
            var currentDist = pivotObjectY - objectY;

            if(currentDist != _distance)
            {
                // Example: pivot at 200, object at 50 and distance 100 give a delta of 50, which
                // lifts the object to 100.
                float deltaDist = currentDist - _distance;
                _object.anchoredPosition += new Vector2(0, deltaDist);
            }
        }
    }
}

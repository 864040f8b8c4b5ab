/*
 * After the base distance correction, clamps _object's y position between _minY and _maxY, so the
 * clamp takes priority over the requested distance when the two conflict.
 */
using UnityEngine;
namespace Utility.UI
{
    public class DistanceAdjusterFromBottomObjectYClamp : DistanceAdjusterFromBottomObject
    {
        [SerializeField] private float _minY;
        [SerializeField] private float _maxY;

        public override void AdjustDistance()
        {
            base.AdjustDistance();

            _object.anchoredPosition = new Vector2(_object.anchoredPosition.x, Mathf.Clamp(_object.anchoredPosition.y, _minY, _maxY));
        }
    }
}

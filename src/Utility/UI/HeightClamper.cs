/*
 * Sets the object's height to the reference height clamped to the min and max, plus the margin, in
 * edit mode too.
 */
using UnityEngine;
using Utility.UI;

namespace Utility.UI
{
    [ExecuteAlways]
    public class HeightClamper : SizeClamper
    {
        public override void AdjustSize()
        {
            float height = Mathf.Clamp(_sizeReferenceObject.rect.height, _size.min, _size.max);
            // The margin is added after clamping, so the result can exceed max: a reference of 400
            // with max 300 and margin 10 gives 310.
            height += _margin;
            _object.sizeDelta = new Vector2(_object.sizeDelta.x, height);
        }
    }
}

/*
 * Runs once, in Awake: resizes this RectTransform to fit the canvas width minus padding on both
 * sides, limited by _width, and applies the same multiplier to a list of other views, either to
 * their size or to their scale.
 */
using Zenject;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UIElements;

using Screen = UnityEngine.Device.Screen;

namespace Utility.UI
{
    public class WidthDependentHeightSeter : AutoCanvasGeter
    {
        [SerializeField]
        private enum DependentSizeAdjusterMode
        {
            Rect,
            Scale,
        }

        [SerializeField]
        private RectTransform[] _dependentViewsToScaleRect;
        [SerializeField]
        private DependentSizeAdjusterMode _dependentSizeAdjusterMode;
        [SerializeField]
        private MinMax _width;
        [SerializeField]
        private float _leftRightPadding = default;

        protected override void Awake()
        {
            // base.Awake runs first because the inherited _canvas is read right after it.
            base.Awake();
            var rectTf = gameObject.GetComponent<RectTransform>();
            var viewSize = rectTf.rect.size;
            // Example: if the clamped width is 900 and this view is 450 wide, the multiplier is 2,
            // so width and height both double and the aspect ratio holds. The view needs a
            // non-zero width at this point.
            float scaleMulti = _width.Clamp(_canvas.rect.width - 2 * _leftRightPadding) / viewSize.x;

            rectTf.sizeDelta *= scaleMulti;

            if(_dependentSizeAdjusterMode == DependentSizeAdjusterMode.Rect)
            {
                foreach(var item in _dependentViewsToScaleRect)
                    item.sizeDelta *= scaleMulti;
            }
            else
            {
                foreach(var item in _dependentViewsToScaleRect)
                    item.localScale *= scaleMulti;
            }
        }
    }
}

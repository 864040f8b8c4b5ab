/*
 * Sets the view's height each frame to the sum of its listed children's heights plus the margin;
 * children of 120 and 80 with a margin of 20 give 220.
 */
using UnityEngine;
using Utility.UI;

namespace Utility.UI
{
    public class ContentDependentSizeAdjusterVertical : ContentDependentSizeAdjuster
    {
        protected override void Update()
        {
            float totalHeight = 0;

            foreach (RectTransform child in _childs)
            {
                totalHeight += child.rect.height;
            }

            totalHeight += _margin;

            // Writing only on change avoids dirtying the layout every frame.
            if (_view.rect.height != totalHeight)
            {
                _view.sizeDelta = new Vector2(_view.sizeDelta.x, totalHeight);
            }
        }
    }
}

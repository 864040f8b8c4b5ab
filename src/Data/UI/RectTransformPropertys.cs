/*
 * Captures a RectTransform's layout values so they can be applied again later to the same
 * transform or another one.
 */
using UnityEngine;

namespace Data.UI
{
    public class RectTransformPropertys
    {
        public Vector2 pivot;
        public Vector2 anchorMin;
        public Vector2 anchorMax;
        public Vector2 anchoredPos;
        public Vector2 offsetMin;
        public Vector2 offsetMax;
        public Vector2 sizeDelta;

        public RectTransformPropertys(RectTransform rectTransform)
        {
            pivot = rectTransform.pivot;
            anchorMin = rectTransform.anchorMin;
            anchorMax = rectTransform.anchorMax;
            anchoredPos = rectTransform.anchoredPosition;
            offsetMin = rectTransform.offsetMin;
            offsetMax = rectTransform.offsetMax;
            sizeDelta = rectTransform.sizeDelta;
        }

        /// <summary>
        /// Pivot and anchors go first because the anchored position and the offsets are measured
        /// against them. The later setters overlap, since offsetMin and offsetMax also move
        /// anchoredPosition and sizeDelta, so only values captured together from one transform stay
        /// consistent.
        /// </summary>
        public virtual void SetPropertys(RectTransform rectTransform)
        {
            rectTransform.pivot = pivot;
            rectTransform.anchorMin = anchorMin;
            rectTransform.anchorMax = anchorMax;
            rectTransform.anchoredPosition = anchoredPos;
            rectTransform.offsetMin = offsetMin;
            rectTransform.offsetMax = offsetMax;
            rectTransform.sizeDelta = sizeDelta;
        }
    }
}

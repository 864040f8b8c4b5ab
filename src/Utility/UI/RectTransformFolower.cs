/*
 * Each frame copies the target's pivot, anchors, position and size, then insets the copy by the
 * four paddings, and collapses a dimension when the target's size in it is at or below its clamp.
 */
using UnityEngine;
using Utility.UI;

namespace Utility.UI
{
    public class RectTransformFolower : MonoBehaviour
    {
        [SerializeField] private RectTransform _target;
        
        [Header("Padings")]
        [SerializeField] private float _left;
        [SerializeField] private float _right;
        [SerializeField] private float _top;
        [SerializeField] private float _bottom;

        [Header("Clamps")] 
        [SerializeField] private float _widthClamp;
        [SerializeField] private float _heightClamp;
        
        private RectTransform RTf => transform as RectTransform;

        private void Update()
        {
            RTf.pivot = _target.pivot;
            RTf.anchorMin = _target.anchorMin;
            RTf.anchorMax = _target.anchorMax;
            RTf.anchoredPosition = _target.anchoredPosition;
            RTf.sizeDelta = _target.rect.size;

            // Padding shrinks inward: with stretched target offsets of zero, left 10 and right 10
            // give offsetMin.x 10 and offsetMax.x -10, so the copy is 20 narrower.
            RTf.offsetMin = new Vector2(_target.offsetMin.x + _left, _target.offsetMin.y + _bottom);
            RTf.offsetMax = new Vector2(_target.offsetMax.x - _right, _target.offsetMax.y - _top);

            // A sizeDelta of 0 makes that dimension equal to the anchors' span, which is zero when
            // both anchors coincide.
            if (_target.rect.size.x <= _widthClamp)
            {
                RTf.sizeDelta = new Vector2(0, RTf.sizeDelta.y);
            }
            
            if (_target.rect.size.y <= _heightClamp)
            {
                RTf.sizeDelta = new Vector2(RTf.sizeDelta.x, 0);
            }
        }
    }
}

/*
 * Sets this RectTransform's height each frame, in edit mode too, to the layout system's preferred
 * height, raised to a minimum and then grown by a margin.
 */
using UnityEngine;
using UnityEngine.UI;
using Utility.UI;

namespace Utility.UI
{
    [RequireComponent(typeof(RectTransform)), ExecuteAlways]
    public class PreferredHeightSeter : MonoBehaviour
    {
        [SerializeField] protected float _margin;
        [SerializeField] protected float _minHeight;
        public float GetPreferredHeight => LayoutUtility.GetPreferredHeight(_rectTf); 
        protected RectTransform _rectTf;

        protected virtual void Awake()
        {
            _rectTf = transform as RectTransform;
        }

        protected virtual void Update()
        {
            SetPreferredHeight();
        }

        public virtual void SetPreferredHeight()
        {
            float height = LayoutUtility.GetPreferredHeight(_rectTf);
            // Example: preferred 40, minimum 60 and margin 10 give 70, because the margin is added
            // after the minimum is applied.
            if (height < _minHeight)
            {
                height = _minHeight;
            }
            height += _margin;
            _rectTf.sizeDelta = new Vector2(_rectTf.sizeDelta.x, height);
        }
    }
}

/*
 * Sets this RectTransform's width each frame, in edit mode too, to the layout system's preferred
 * width while keeping the current height.
 */
using UnityEngine;
using UnityEngine.UI;
using Utility.UI;

namespace Utility.UI
{
    [RequireComponent(typeof(RectTransform)), ExecuteAlways]
    public class PreferredWidthSeter : MonoBehaviour
    {
        public float GetPreferredWidth => LayoutUtility.GetPreferredWidth(_rectTf);
        private RectTransform _rectTf;

        private void Awake()
        {
            _rectTf = GetComponent<RectTransform>();
        }

        private void Update()
        {
            SetPreferredWidth();
        }

        public void SetPreferredWidth()
        {
            // No minimum or margin applies to the width.
            _rectTf.sizeDelta =
                new Vector2(LayoutUtility.GetPreferredWidth(_rectTf), _rectTf.sizeDelta.y);
        }
    }
}

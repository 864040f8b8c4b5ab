/*
 * Activates only the content children that fall inside a mask's horizontal view, and first
 * deactivates the ones activated by the previous pass. Child positions are worked out by
 * arithmetic rather than read from each child, assuming every child is as wide as the first and
 * children sit in a row separated by _spacing. The visible set is recalculated at start, when the
 * child count changes, or when Calculate is called from outside.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace Utility.UI
{
    public class ContentStateChangerRelatedVisiblity : MonoBehaviour
    {
        [Tooltip("mask shoult be the parent of the content")]
        [SerializeField] private RectTransform _mask;
        [SerializeField] private RectTransform _content;
        [SerializeField] private Direction _layoutDirection;
        [SerializeField] private int _spacing;

        /// <summary>
        /// Child count seen at the last calculation; the polling loop compares against it.
        /// </summary>
        private int _lastChildCount;

        /// <summary>
        /// Elements activated by the previous horizontal pass, kept so they can be deactivated
        /// before the new range is chosen.
        /// </summary>
        private List<Utility.ActivityChanger> _lastActiveElements = new List<Utility.ActivityChanger>();

        /// <summary>
        /// Calculates once at start, then polls once per second and recalculates only when the child
        /// count changes; scrolling alone does not trigger a recalculation here.
        /// </summary>
        IEnumerator Start()
        {
            _lastChildCount = _content.transform.childCount;
            Calculate();
            while (true)
            {
                if (_content.transform.childCount != _lastChildCount)
                {
                    Calculate();
                    _lastChildCount = _content.transform.childCount;
                }

                yield return new WaitForSeconds(1.0F);
            }
        }

        public void Calculate()
        {
            // Measurements and indices below are taken from _content's children.
            if (_content.childCount == 0)
            {
                return;
            }

            if (_layoutDirection == Direction.Horizontal)
            {
                HorizontalCalculation();
            }
            else if (_layoutDirection == Direction.Vertical)
            {
                VerticalCalculation();
            }
        }

        private void HorizontalCalculation()
        {
            // Everything from the previous pass is deactivated first; children that are still in
            // view are activated again below.
            foreach (var item in _lastActiveElements)
            {
                item.Deactivate();
            }
            _lastActiveElements.Clear();


            float singleObjectWidth = _content.GetChild(0).GetComponent<RectTransform>().rect.width;
            float contentWidth = singleObjectWidth * _content.childCount + _spacing * (_content.childCount - 1);
            float viewPort = _mask.rect.width;

            //position aware in content relative of parent pivot
            float offsetContent = _content.anchoredPosition.x - _content.pivot.x * contentWidth;

            // Left edge of the mask, measured from the mask's pivot.
            float offsetX = -(_mask.pivot.x * viewPort);

            // Example: child width 100, spacing 10, content x of -200 with pivot 0, and a mask 300
            // wide with pivot 0 give a first index of floor(200/110)=1 and a last index of
            // ceil(500/110)-1=4.
            int firstActiveIndex = Mathf.FloorToInt((offsetX - offsetContent) / (singleObjectWidth + _spacing));

            int lastActiveIndex = Mathf.CeilToInt((offsetX + viewPort - offsetContent) / (singleObjectWidth + _spacing)) - 1;

            // Clamping keeps both indices valid when the content is scrolled past either end; in
            // that case the range can shrink to just the first or the last child.
            firstActiveIndex = Mathf.Clamp(firstActiveIndex,0, _content.childCount - 1);
            lastActiveIndex = Mathf.Clamp(lastActiveIndex, 0, _content.childCount - 1);

            Debug.Log(lastActiveIndex - firstActiveIndex);


            for (int i = firstActiveIndex; i <= lastActiveIndex; i++)
            {
                var activityChanger = _content.GetChild(i).GetComponent<Utility.ActivityChanger>();
                activityChanger.Activate();
                _lastActiveElements.Add(activityChanger);
            }
        }

        private void VerticalCalculation()
        {

        }
    }
}

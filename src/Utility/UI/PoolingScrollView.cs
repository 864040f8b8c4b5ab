/*
 * Base for a virtualized scroll list: it works out which children of the content fall inside the
 * mask and asks subclasses to attach or release their heavy parts through Visible and Reserve. All
 * children are taken to share the first child's size and to sit in sibling order with fixed
 * spacing, so the visible range is just a min and max sibling index. It also keeps a lookup from
 * data objects to items and parents a selection overlay onto the chosen item. Update recalculates
 * only when the child count changes; scrolling alone does not trigger Calculate from here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utility.UI;

namespace Utility.UI
{
#region Scroll View

    public abstract class PoolingScrollView : MonoBehaviour
    {
        [Tooltip("mask shoult be the parent of the content")] [SerializeField]
        protected RectTransform _mask;

        [SerializeField] protected RectTransform _content;
        [SerializeField] protected Direction _layoutDirection;
        [SerializeField] protected int _spacing;
        [SerializeField] protected RectTransform _selectionObject;
        protected Transform _selectedItem;
        private int _lastChildCount;

        /// <summary>
        /// Items that currently have parts attached; Visible overrides should add to it and Reserve
        /// overrides remove from it, or items get processed again on each pass.
        /// </summary>
        protected HashSet<Transform> _lastVisibleElements = new HashSet<Transform>();
        /// <summary>
        /// Filled by subclasses; MakeSelected looks items up here.
        /// </summary>
        protected Dictionary<object, Transform> _items = new Dictionary<object, Transform>();

#region Public methods

        public virtual void Calculate()
        {
            if (_content.childCount == 0)
            {
                return;
            }

            if (_layoutDirection == Direction.Horizontal)
            {
                HorizontalCalculation();
                return;
            }

            if (_layoutDirection == Direction.Vertical)
            {
                VerticalCalculation();
                return;
            }
        }

        public virtual void Clear()
        {
            // Moves the selection overlay back under this object first so it is not destroyed with
            // the selected child.
            HideSelection();
            for (int i = _content.childCount - 1; i >= 0; i--)
            {
                Destroy(_content.GetChild(i).gameObject);
            }

            _lastVisibleElements.Clear();
            _items.Clear();
            _selectedItem = null;
        }

        public virtual void MakeSelected(object obj)
        {
            if (obj == null)
            {
                HideSelection();
                return;
            }

            // Throws KeyNotFoundException when obj was never added to _items.
            Transform origin = _items[obj];

            _selectionObject.SetParent(origin);
            _selectionObject.anchoredPosition = Vector2.zero;
            // Zero offsets make the overlay's rect match its anchor area inside the item.
            _selectionObject.offsetMin = _selectionObject.offsetMax = Vector2.zero;
            _selectionObject.gameObject.SetActive(true);
            _selectedItem = origin;
        }

#endregion

#region Unity methods

        protected virtual void Start()
        {
            _lastChildCount = this._content.transform.childCount;
        }

        protected virtual void Update()
        {
            if (_content.transform.childCount != _lastChildCount)
            {
                _lastChildCount = this._content.transform.childCount;
                Calculate();
            }
        }

#endregion

        /// <summary>
        /// Hidden items are released first, then each index in range that lacks parts gets them, so
        /// freed parts can be reused by the newly visible items.
        /// </summary>
        protected virtual void OnRecalculated(int minIndex, int maxIndex)
        {
            // Collected into a list because Reserve removes from _lastVisibleElements, and
            // changing a HashSet while enumerating it throws.
            List<Transform> unusedItems = new List<Transform>(_lastVisibleElements.Count);
            foreach (Transform item in _lastVisibleElements)
            {
                int siblingIndex = item.GetSiblingIndex();
                if (siblingIndex < minIndex || siblingIndex > maxIndex)
                {
                    unusedItems.Add(item);
                }
            }

            foreach (Transform item in unusedItems)
            {
                Reserve(item);
            }

            for (int i = minIndex; i <= maxIndex; i++)
            {
                Transform child = _content.GetChild(i);
                if (!_lastVisibleElements.Contains(child))
                {
                    Visible(child);
                }
            }
        }

        protected virtual void Reserve(Transform item)
        {
        }

        protected virtual void Visible(Transform item)
        {
        }

        private void HorizontalCalculation()
        {
            // The first child's width stands for all; width 100, spacing 10 and 20 children give
            // 2000 + 190 = 2190.
            float childWidth = _content.GetChild(0).GetComponent<RectTransform>().rect.width;
            float width = (childWidth * _content.childCount) + _spacing * (_content.childCount - 1);
            float maskWidth = _mask.rect.width;

            // Left edges of content and mask in the mask's local space, treating anchoredPosition
            // as the content pivot's offset from the mask's origin.
            float contentX = _content.anchoredPosition.x - (_content.pivot.x * width);
            float maskX = -(_mask.pivot.x * maskWidth);

            // Example: contentX -250, maskX 0, mask width 300 and step 110 give min floor(250/110)
            // = 2 and max ceil(550/110) - 1 = 4; item 5 starts exactly at the mask's right edge
            // and is left out.
            int minIndex = Mathf.FloorToInt((maskX - contentX) / (childWidth + _spacing));
            int maxIndex = Mathf.CeilToInt(((maskX + maskWidth) - contentX) / (childWidth + _spacing)) - 1;

            // Clamping means at least one item is always made visible, even when the content is
            // scrolled fully out of the mask.
            minIndex = Mathf.Clamp(minIndex, 0, _content.childCount - 1);
            maxIndex = Mathf.Clamp(maxIndex, 0, _content.childCount - 1);
            OnRecalculated(minIndex, maxIndex);
        }

        private void VerticalCalculation()
        {
            float childHeight = _content.GetChild(0).GetComponent<RectTransform>().rect.height;
            float height = (childHeight * _content.childCount) + _spacing * (_content.childCount - 1);
            float maskHeight = _mask.rect.height;

            // Measured down from the top edge, as a vertical layout puts index 0 at the top row.
            float contentY = _content.anchoredPosition.y + ((1 - _content.pivot.y) * height);
            float maskY = (1 - _mask.pivot.y) * maskHeight;

            // Example: child height 100, no spacing, contentY 250, maskY 0 and mask height 300
            // give min floor(250/100) = 2 and max ceil(550/100) - 1 = 5.
            int minIndex = Mathf.FloorToInt((contentY - maskY) / (childHeight + _spacing));
            int maxIndex = Mathf.CeilToInt((contentY - (maskY - maskHeight)) / (childHeight + _spacing)) - 1;

            minIndex = Mathf.Clamp(minIndex, 0, _content.childCount - 1);
            maxIndex = Mathf.Clamp(maxIndex, 0, _content.childCount - 1);
            OnRecalculated(minIndex, maxIndex);
        }

        /// <summary>
        /// Parks the overlay under this object, hidden, so it survives its item being destroyed.
        /// </summary>
        protected void HideSelection()
        {
            _selectionObject.SetParent(transform);
            _selectionObject.gameObject.SetActive(false);
            _selectedItem = null;
        }
    }

#endregion
}

/*
 * Lays out album previews under _content by hand in one column, or two once the child count passes
 * _limitForOneColumn, each scaled to a 2:3 cell and anchored to the top centre, and sizes _content
 * to hold them. Subclasses fill _content and then call SetScalesAndPositions; removal and clearing
 * detach children at once so the next layout counts only the survivors. With a selection manager
 * assigned, select mode toggles extra spacing and top padding and relays out.
 */
using UnityEngine;
using UnityEngine.UI;
using Utility.UI;

namespace UI
{
    public abstract class GridAlbomsView : MonoBehaviour
    {
        [SerializeField] protected RectTransform _content;
        [SerializeField] protected AlbomPreviewer _albomPreviewerPrefab;
        [SerializeField] protected int _limitForOneColumn;

        [SerializeField] protected float _paddingLeft = 50;
        [SerializeField] protected float _paddingRight = 50;
        [SerializeField] protected float _paddingTop = 1920;
        [SerializeField] protected float _paddingBottom = 130;
        [SerializeField] protected Vector2 _spacingOneColumn = new Vector2(50, 200);
        [SerializeField] protected Vector2 _spacingTwoColumn = new Vector2(25, 100);
        
        [Header("Select mode Settings")] [SerializeField] protected SelectionManagerBase _selectionManagerBase;
        [SerializeField] protected Vector2 _spacingAddOnSelectMode = new Vector2(0, 30);
        [SerializeField] protected float _paddingTopAddOnSelectMode = 100;

        private void Start()
        {
            _content.anchoredPosition = new Vector2(_content.anchoredPosition.x, 0);
        }

        private void OnEnable()
        {
            if (_selectionManagerBase != null)
                _selectionManagerBase.OnSelectModeActivated += OnSelectModeActivateChanged;
        }

        private void OnDisable()
        {
            if (_selectionManagerBase != null)
                _selectionManagerBase.OnSelectModeActivated -= OnSelectModeActivateChanged;
        }

        private void OnSelectModeActivateChanged(bool value)
        {
            // Each true adds and each false subtracts, so the inspector values come back only if
            // the events alternate.
            if (value)
            {
                _spacingOneColumn += _spacingAddOnSelectMode;
                _spacingTwoColumn += _spacingAddOnSelectMode;
                _paddingTop += _paddingTopAddOnSelectMode;
            }
            else
            {
                _spacingOneColumn -= _spacingAddOnSelectMode;
                _spacingTwoColumn -= _spacingAddOnSelectMode;
                _paddingTop -= _paddingTopAddOnSelectMode;
            }

            SetScalesAndPositions();
        }

        protected void SetScalesAndPositions()
        {
            if (_content.childCount <= _limitForOneColumn)
            {
                var rect = (transform as RectTransform).rect;
                float width = rect.width - _paddingLeft - _paddingRight;
                float itemHeight = (width / 2) * 3;
                float x = 0;

                Vector2 scale = Vector3.one * (width / (_albomPreviewerPrefab.transform as RectTransform).rect.size.x);

                for (var index = 0; index < _content.childCount; index++)
                {
                    RectTransform child = _content.GetChild(index) as RectTransform;
                    var anchor = new Vector2(.5f, 1);
                    child.anchorMax = anchor;
                    child.anchorMin = anchor;

                    // Example with a 1080-wide view and default values: width 980, itemHeight
                    // 1470, and the second item (index 1) sits at y = -1920 - 1.5*1470 - 200 =
                    // -4325.
                    float y = -_paddingTop - (index + .5f) * itemHeight - _spacingOneColumn.y * index;

                    child.anchoredPosition = new Vector3(x, y);
                    child.localScale = scale;
                }

                // For two items with those values the height is 1920 + 130 + 2*1470 + 200 = 5190.
                float height = _paddingTop + _paddingBottom + _content.childCount * itemHeight +
                               (_content.childCount - 1) * _spacingOneColumn.y;
                _content.sizeDelta = new Vector2(_content.sizeDelta.x, height);
            }
            else
            {
                var rect = (transform as RectTransform).rect;
                // Two columns share the width minus one gap; with the same 1080 width and default
                // spacing each is 477.5 wide and 716.25 high.
                float width = (rect.width - _paddingLeft - _paddingRight - _spacingTwoColumn.x) / 2;
                float itemHeight = (width / 2) * 3;
                Vector2 scale = Vector3.one * (width / (_albomPreviewerPrefab.transform as RectTransform).rect.size.x);

                for (var index = 0; index < _content.childCount; index++)
                {
                    RectTransform child = _content.GetChild(index) as RectTransform;
                    var anchor = new Vector2(.5f, 1);
                    child.anchorMax = anchor;
                    child.anchorMin = anchor;

                    // Even indices go left and odd right, at ±251.25 in that example; index / 2 is
                    // the row, filled left to right.
                    float x = index % 2 == 0 ? -(width + _spacingTwoColumn.x) / 2 : (width + _spacingTwoColumn.x) / 2;
                    float y = -(_paddingTop - 50) - (index / 2 + .5f) * itemHeight -
                              _spacingTwoColumn.y * (index / 2);

                    child.anchoredPosition = new Vector3(x, y);
                    child.localScale = scale;
                }

                // (count + 1) / 2 rounds the row count up in integer maths: five items need three
                // rows.
                float height = _paddingTop - 50
                               + _paddingBottom
                               + (_content.childCount + 1) / 2 * itemHeight
                               + ((_content.childCount + 1) / 2 - 1) * _spacingTwoColumn.y;
                _content.sizeDelta = new Vector2(_content.sizeDelta.x, height);
            }
        }

        public void RemoveAlbom(Data.AlbomData albomData)
        {
            // Searches from the end and removes only the first match found by ==; every child must
            // carry an AdAlbomPreviewer.
            for (int i = _content.childCount - 1; i >= 0; i--)
            {
                if (_content.GetChild(i).GetComponent<AdAlbomPreviewer>().AlbomData == albomData)
                {
                    Destroy(_content.GetChild(i).gameObject);
                    // Destroy takes effect only at the end of the frame, so the child is detached
                    // now to drop it from childCount before the relayout below.
                    _content.GetChild(i).SetParent(null);
                    break;
                }
            }

            SetScalesAndPositions();
        }

        protected void DeleteObjects()
        {
            for (var i = _content.childCount - 1; i >= 0; i--)
            {
                Destroy(_content.GetChild(i).gameObject);
                // Detached now for the same reason as in RemoveAlbom, so a following layout counts
                // only new previews.
                _content.GetChild(i).SetParent(null);
            }
        }
    }
}

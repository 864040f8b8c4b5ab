/*
 * Shows another profile's personal albums in a GridLayoutGroup: Awake first sizes the cells to two
 * columns of 2:3 and then fills the grid from RuntimeData.CurrentProfileData, and Initialize can
 * refill it later with a new list.
 */
using System.Collections.Generic;
using Data;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class OtherProfilePersonalAlbomsView : MonoBehaviour
    {
        [SerializeField] private RectTransform _content;
        [SerializeField] private OtherPersonalAlbomPreviewer _albomPreviewerPrefab;
        [SerializeField] private GridLayoutGroup _grid;

        private Vector2 _albomViewSize;

        private void Awake()
        {
            SetSizes();
            Initialize(RuntimeData.CurrentProfileData.personalAlboms);
        }

        public void Initialize(List<PersonalAlbomData> alboms)
        {
            // A null list leaves the current previews in place.
            if (alboms == null)
                return;

            DeleteObjects();
            foreach (var value in alboms)
            {
                AddAlbom(value);
            }
        }

        public void AddAlbom(PersonalAlbomData albomData)
        {
            OtherPersonalAlbomPreviewer personalAlbomPreviewer = Instantiate(_albomPreviewerPrefab.gameObject, _content)
                .GetComponent<OtherPersonalAlbomPreviewer>();
            // Moving each new preview to index 0 shows the list in reverse order.
            personalAlbomPreviewer.transform.SetSiblingIndex(0);

            personalAlbomPreviewer.gameObject.GetComponent<RectTransform>().sizeDelta = _albomViewSize;
            personalAlbomPreviewer.Initialize(albomData);
        }

        private void SetSizes()
        {
            // Example: a 1000-wide view with 20 spacing gives 490 by 735 cells; each preview's
            // sizeDelta copies this, so SetSizes must run before any AddAlbom.
            float width = (GetComponent<RectTransform>().rect.width - _grid.spacing.x) / 2;
            float height = (width / 2) * 3;
            _albomViewSize = new Vector2(width, height);
            _grid.cellSize = _albomViewSize;
        }

        private void DeleteObjects()
        {
            for (var i = _content.childCount - 1; i >= 0; i--)
            {
                Destroy(_content.GetChild(i).gameObject);
            }
        }
    }
}

/*
 * Shows the user's own personal albums in a two-column GridLayoutGroup of 2:3 cells, built in
 * Awake from RuntimeData.MyProfileData. Albums still in RuntimeData.notUploadedPersonlAlboms are
 * added after the stored ones with an instance of _uploadingPrefab as a child, so they end up
 * first. RemoveAlbom deletes previews by album id.
 */
using System.Collections.Generic;
using Data;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ProfilePersonalAlbomsView : MonoBehaviour
    {
        [SerializeField] private RectTransform _content;
        [SerializeField] private PersonalAlbomPreviewer _albomPreviewerPrefab;
        [SerializeField] private GridLayoutGroup _grid;
        [SerializeField] private GameObject _uploadingPrefab;

        private Vector2 _albomViewSize;

        private void Awake()
        {
            SetSizes();
            Initialize(RuntimeData.MyProfileData.personalAlboms);
        }

        public void Initialize(List<MyPersonalAlbomData> alboms)
        {
            // A null list returns before the pending uploads are added too.
            if (alboms == null)
                return;

            DeleteObjects();

            foreach (var value in alboms)
            {
                AddAlbom(value);
            }

            // Pending uploads are added last, so with sibling index 0 they appear ahead of every
            // stored album.
            foreach (MyPersonalAlbomData albomData in RuntimeData.notUploadedPersonlAlboms)
            {
                AddUploadingAlbom(albomData);
            }
        }

        public void AddAlbom(MyPersonalAlbomData albomData)
        {
            PersonalAlbomPreviewer personalAlbomPreviewer = Instantiate(_albomPreviewerPrefab.gameObject, _content)
                .GetComponent<PersonalAlbomPreviewer>();
            personalAlbomPreviewer.transform.SetSiblingIndex(0);

            personalAlbomPreviewer.gameObject.GetComponent<RectTransform>().sizeDelta = _albomViewSize;
            personalAlbomPreviewer.Initialize(albomData);
        }

        public void AddUploadingAlbom(MyPersonalAlbomData albomData)
        {
            PersonalAlbomPreviewer personalAlbomPreviewer = Instantiate(_albomPreviewerPrefab.gameObject, _content)
                .GetComponent<PersonalAlbomPreviewer>();
            personalAlbomPreviewer.transform.SetSiblingIndex(0);

            personalAlbomPreviewer.gameObject.GetComponent<RectTransform>().sizeDelta = _albomViewSize;
            personalAlbomPreviewer.Initialize(albomData);

            // The uploading object is parented to the preview, so it is destroyed along with it.
            Instantiate(_uploadingPrefab, personalAlbomPreviewer.transform);
        }

        public void RemoveAlbom(int id)
        {
            try
            {
                // Every preview with the id is destroyed, not just the first; Destroy is deferred,
                // so childCount and the indices stay stable during the loop.
                for (int i = 0; i < _content.childCount; i++)
                {
                    PersonalAlbomPreviewer personalAlbomPreviewer;
                    if (_content.GetChild(i).TryGetComponent(out personalAlbomPreviewer) &&
                        personalAlbomPreviewer.AlbomData.id == id)
                    {
                        Destroy(_content.GetChild(i).gameObject);
                    }
                }
            }
            catch
            {
            }
        }

        private void SetSizes()
        {
            // Cells are two columns of the view width minus one gap, each 1.5 times as high as
            // wide; AddAlbom copies this size, so SetSizes runs first in Awake.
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

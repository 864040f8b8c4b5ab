/*
 * Fills the grid with saved ads from a dictionary's values, ignoring the keys, and initializes
 * both the album preview and the owner viewer nested in each preview.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class SavedAdAlbomsView : GridAlbomsView
    {
        public void Initialize<T>(Dictionary<int, T> alboms) where T : Data.AdAndOwnerData
        {
            if (alboms == null)
                return;

            DeleteObjects();
            foreach (T value in alboms.Values)
            {
                AddAlbom(value);
            }

            SetScalesAndPositions();
        }

        public void AddAlbom(Data.AdAndOwnerData albomData)
        {
            AdAlbomPreviewer adAlbomPreviewer = Instantiate(_albomPreviewerPrefab.gameObject, _content)
                .GetComponent<AdAlbomPreviewer>();
            adAlbomPreviewer.transform.SetSiblingIndex(0);
            adAlbomPreviewer.Initialize(albomData.adAlbomData);

            // The preview prefab must contain a ProfileShortDataViewer among its children, or this
            // call fails.
            adAlbomPreviewer.GetComponentInChildren<ProfileShortDataViewer>().Initialize(albomData.profileShortData);
        }
    }
}

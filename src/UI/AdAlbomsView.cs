/*
 * Fills the grid with ad album previews from a list, replacing earlier ones, then lays them out
 * once all are added.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class AdAlbomsView : GridAlbomsView
    {
        public void Initialize<T>(List<T> alboms) where T : Data.AdAlbomData
        {
            if (alboms == null)
                return;

            DeleteObjects();
            foreach (T value in alboms)
            {
                AddAlbom(value);
            }

            SetScalesAndPositions();
        }

        public void AddAlbom(Data.AdAlbomData albomData)
        {
            AdAlbomPreviewer adAlbomPreviewer = Instantiate(_albomPreviewerPrefab.gameObject, _content)
                .GetComponent<AdAlbomPreviewer>();
            // Each new preview goes first, so a list A, B, C shows as C, B, A.
            adAlbomPreviewer.transform.SetSiblingIndex(0);
            adAlbomPreviewer.Initialize(albomData);
        }
    }
}

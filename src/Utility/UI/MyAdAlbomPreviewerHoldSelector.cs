/*
 * Broadcasts checkbox selection on the user's own ad previewer as a static event for
 * MyAdsSelectionManager; the cast passes null when the previewer's data is not MyAdAlbomData.
 */
using UnityEngine;
using UI;
using Data;

namespace Utility.UI
{
    public class MyAdAlbomPreviewerHoldSelector : HoldSelector
    {
        public static event System.Action<MyAdAlbomData, bool> OnMyAdSelected;

        [SerializeField] private MyAdAlbomPreviewer _myAdAlbomPreviewer;

        public override void OnSelected(bool value)
        {
            OnMyAdSelected?.Invoke(_myAdAlbomPreviewer.AlbomData as MyAdAlbomData, value);
        }

    }
}

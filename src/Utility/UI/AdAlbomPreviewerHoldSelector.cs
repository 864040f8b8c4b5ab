/*
 * Turns checkbox selection on an ad previewer into a static event that carries the previewer's
 * album data and the new selected state; AdsSelectionManager listens to this event.
 */
using UnityEngine;
using UI;
using Data;

namespace Utility.UI
{
    public class AdAlbomPreviewerHoldSelector : HoldSelector
    {
        public static event System.Action<AdAlbomData, bool> OnAdSelected;

        [SerializeField] private AdAlbomPreviewer _adAlbomPreviewer;

        public override void OnSelected(bool value)
        {
            OnAdSelected?.Invoke(_adAlbomPreviewer.AlbomData, value);
        }

    }
}

/*
 * Shows one ad feed entry by passing its album part to the album viewer, its owner part to the
 * profile viewer and the whole pair to the menu, and keeps the pair for readers of the property;
 * sound toggles go straight to the album viewer.
 */
using System;
using UnityEngine;

namespace UI
{
    [Serializable]
    public class AdFeedViewer : MonoBehaviour
    {
        [SerializeField] private OtherAdAlbomViewer _otherAdAlbomViewer;
        [SerializeField] private ProfileShortDataViewer _profileShortDataViewer;
        [SerializeField] private AdAlbomMenu _menu;

        private Data.AdAndOwnerData _adAndOwnerData;
        public Data.AdAndOwnerData AdAndOwnerData => _adAndOwnerData;

        public void Initialize(Data.AdAndOwnerData adAndOwnerData)
        {
            _otherAdAlbomViewer.Initialize(adAndOwnerData.adAlbomData);
            _profileShortDataViewer.Initialize(adAndOwnerData.profileShortData);
            _adAndOwnerData = adAndOwnerData;
            _menu.Set(adAndOwnerData);
        }

        public void EnableSound()
        {
            _otherAdAlbomViewer.EnableSound();
        }

        public void DisableSound()
        {
            _otherAdAlbomViewer.DisableSound();
        }
    }
}

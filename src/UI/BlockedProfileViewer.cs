/*
 * One row of the blocked-users list: shows a profile's picture and name, unblocks it through
 * RequestManager on its button, and reports taps on the profile through a static event that all
 * rows share.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class BlockedProfileViewer : MonoBehaviour
    {
        [SerializeField] private ProfileMainMediaViewer _profileMainMediaViewer;
        [SerializeField] private TextMeshProUGUI _name;
        [SerializeField] private LoadingableButton _unblockButton;
        [SerializeField] private Button _openProfileButton;

        private Data.ProfileShortData _profileShortData;

        public static event Action<Data.ProfileShortData, RectTransform> OnSelected;

        public string Name => _name.text;

        private void Awake()
        {
            _unblockButton.onClick.AddListener(Unblock);
            _openProfileButton.onClick.AddListener(OpenProfile);
        }

        /// <summary>
        /// Must run before either button is used, since both handlers read _profileShortData.
        /// </summary>
        public void Initialize(Data.ProfileShortData profileShortData)
        {
            _profileShortData = profileShortData;
            _profileMainMediaViewer.Initialize(_profileShortData.mainMedia);
            _name.SetText(_profileShortData.name);
        }

        private void Unblock()
        {
            // The button stays in its loading state until one of the two callbacks runs.
            _unblockButton.SetLoading(true);
            RequestManager.UnblockUser(_profileShortData.id,
                _ =>
                {
                    // On success the id leaves the local blocked list and the row destroys itself.
                    RuntimeData.MyProfileData.blockedUsers.Remove(_profileShortData.id);
                    _unblockButton.SetLoading(false);
                    PopUpManager.Instance.ShowDisappearingPopUpPrefab("Unblocked", null, 2);
                    Destroy(gameObject);
                },
                (_, _) =>
                {
                    // On failure the row and the local list are left unchanged.
                    _unblockButton.SetLoading(false);
                    PopUpManager.Instance.ShowDisappearingPopUpPrefab(Scriptables.Messages.Instance.SomethingWentWrong, null, 2);
                });
        }

        private void OpenProfile()
        {
            OnSelected?.Invoke(_profileShortData, _openProfileButton.GetComponent<RectTransform>());
        }
    }
}

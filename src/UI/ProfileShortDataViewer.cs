/*
 * Shows a profile's picture, name and karma and, when its button is tapped by a signed-in user,
 * raises a static event with the profile and the button's RectTransform.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utility.UI;

namespace UI
{
    public class ProfileShortDataViewer : MonoBehaviour
    {
        [SerializeField] private ProfileMainMediaViewer _profileMainMediaViewer;
        [SerializeField] private TextAutomover _name;
        [SerializeField] private Karma _karma;

        [SerializeField] private Button _button;

        [SerializeField] private bool _cleanOnDisable = true;
        public Data.ProfileShortData _profileShortData;

        public static event Action<Data.ProfileShortData, RectTransform> OnSelected;

        private void Awake()
        {
            _button.onClick.AddListener(OnClicked);
        }

        public void Initialize(Data.ProfileShortData profileShortData)
        {
            _profileShortData = profileShortData;
            _profileMainMediaViewer.Initialize(_profileShortData.mainMedia);
            _name.SetText(_profileShortData.name);
            _karma.SetValue(_profileShortData.karma);
        }

        /// <summary>
        /// With _cleanOnDisable set, disabling drops the stored profile and the name text, so a
        /// later tap sends null until Initialize runs again.
        /// </summary>
        private void OnDisable()
        {
            if (_cleanOnDisable)
                Clean();
        }

        private void Clean()
        {
            _profileShortData = null;
            _name.SetText(string.Empty);
        }

        private void OnClicked()
        {
            // When the check fails the event is not raised.
            if (!MenuManager.Instance.CheckAuthenticationOnButtonClick("You must be logged in to view a profile."))
            {
                return;
            }

            // The event is static, so subscribers hear taps from every viewer.
            OnSelected?.Invoke(_profileShortData, _button.GetComponent<RectTransform>());
        }
    }
}

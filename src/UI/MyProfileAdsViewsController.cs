/*
 * Switches the profile screen between two tabs, the user's own ads and the saved ads, and scales a
 * scroll-to-top button by how far the visible list is scrolled. Own ads are built in Awake from
 * RuntimeData.MyProfileData; saved ads are built only the first time their tab is shown. One list
 * is expected to be active at a time: wherever the code finds the own-ads view inactive, it uses
 * the saved-ads content.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class MyProfileAdsViewsController : MonoBehaviour
    {
        [SerializeField]
        private AdAlbomsView _myAdsView;

        [SerializeField]
        private SavedAdAlbomsView _savedAdsView;

        [SerializeField]
        private Button _myAdsViewButton;

        [SerializeField]
        private Button _savedAdsViewButton;

        [SerializeField]
        private GameObject _myAdsViewSelectinImage;

        [SerializeField]
        private GameObject _savedAdsViewSelectinImage;

        [SerializeField]
        private TextMeshProUGUI _myAdsViewHeader;

        [SerializeField]
        private TextMeshProUGUI _savedAdsViewHeader;

        [SerializeField]
        private Color _adsViewHeaderActiveColor;

        [SerializeField]
        private Color _adsViewHeaderInactiveColor;

        [SerializeField]
        private Button _adsScrollViewCloseButton;

        [SerializeField]
        private RectTransform _myAdsViewContent;

        [SerializeField]
        private RectTransform _savedAdsViewContent;


        /// <summary>
        /// Keeps the saved ads from being built again on later tab switches.
        /// </summary>
        private bool _isSavedAdsInitialized;

        private void Awake()
        {
            _myAdsViewButton.onClick.AddListener(ShowMyAds);
            _savedAdsViewButton.onClick.AddListener(ShowSavedAds);

            _adsScrollViewCloseButton.onClick.AddListener(ScrollToClossAdsView);

            _myAdsView.Initialize(RuntimeData.MyProfileData.advertisements);
        }

        private void Update()
        {
            // The scale is 0 up to 500 units of scroll and rises linearly to 1 at 1500. Example: y
            // 1000 gives (1000 - 500) / 1000 = 0.5.
            float normalizedPos = Mathf.Clamp01((((_myAdsView.gameObject.activeSelf? _myAdsViewContent : _savedAdsViewContent).anchoredPosition.y) - 500f) / 1000f);
            _adsScrollViewCloseButton.transform.localScale = Vector3.one * normalizedPos;
        }

        private void ShowMyAds()
        {
            // Pressing the tab that is already shown does nothing.
            if (_myAdsView.gameObject.activeSelf)
            {
                return;
            }

            _myAdsView.gameObject.SetActive(true);
            _savedAdsView.gameObject.SetActive(false);

            _myAdsViewSelectinImage.SetActive(true);
            _savedAdsViewSelectinImage.SetActive(false);

            // The active header gets its vertex gradient and the active colour; the other header
            // loses the gradient and takes the inactive colour.
            _myAdsViewHeader.enableVertexGradient = true;
            _savedAdsViewHeader.enableVertexGradient = false;

            _myAdsViewHeader.color = _adsViewHeaderActiveColor;
            _savedAdsViewHeader.color = _adsViewHeaderInactiveColor;
        }

        private void ShowSavedAds()
        {
            if (_savedAdsView.gameObject.activeSelf)
            {
                return;
            }

            _savedAdsView.gameObject.SetActive(true);
            _myAdsView.gameObject.SetActive(false);

            _savedAdsViewSelectinImage.SetActive(true);
            _myAdsViewSelectinImage.SetActive(false);

            _savedAdsViewHeader.enableVertexGradient = true;
            _myAdsViewHeader.enableVertexGradient = false;

            _savedAdsViewHeader.color = _adsViewHeaderActiveColor;
            _myAdsViewHeader.color = _adsViewHeaderInactiveColor;

            if (!_isSavedAdsInitialized)
            {
                _savedAdsView.Initialize(RuntimeData.MyProfileData.savedAds);
                _isSavedAdsInitialized = true;
            }
        }

        /// <summary>
        /// Tweens the visible list back to the top in half a second, which also shrinks the button
        /// to nothing through Update.
        /// </summary>
        private void ScrollToClossAdsView()
        {
            (_myAdsView.gameObject.activeSelf? _myAdsViewContent : _savedAdsViewContent).DOAnchorPosY(0f, .5f).Play();
        }
    }
}

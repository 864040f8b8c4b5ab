/*
 * Shows another user's ads together with a scroll-to-top button. The list is built only when
 * Initialize is called, from RuntimeData.CurrentProfileData. The button's scale follows the scroll
 * position: 0 below 500 units and full at 1500.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class OtherProfileAdsViewsController : MonoBehaviour
    {
        [SerializeField]
        private AdAlbomsView _hisAdsView;

        [SerializeField]
        private Button _adsScrollViewCloseButton;

        [SerializeField]
        private RectTransform _hisAdsViewContent;

        private void Awake()
        {
            _adsScrollViewCloseButton.onClick.AddListener(ScrollToClossAdsView);
        }

        public void Initialize()
        {
            _hisAdsView.Initialize(RuntimeData.CurrentProfileData.advertisements);
        }

        private void Update()
        {
            float normalizedPos = Mathf.Clamp01(((_hisAdsViewContent.anchoredPosition.y) - 500f) / 1000f);
            _adsScrollViewCloseButton.transform.localScale = Vector3.one * normalizedPos;
        }

        private void ScrollToClossAdsView()
        {
            _hisAdsViewContent.DOAnchorPosY(0f, .5f).Play();
        }
    }
}

/*
 * Shows a card for an ad album. The base class sets the video or multimedia badge first, then the
 * first media item is instantiated as an image or video child stretched over the media area, and
 * the link, price, title, description and ad label are filled from the data. Start scales the
 * items view once so it fits the card's width. A click raises the static OnSelected event with the
 * album stored by the latest Initialize call.
 */
using Beebyte.Obfuscator;
using Data;
using System;
using TMPro;
using UnityEngine;

namespace UI
{
    [Skip]
    public class AdAlbomPreviewer : AlbomPreviewer
    {
        /// <summary>
        /// Static, so it is shared by every card; subscribers learn which album was chosen from the
        /// argument, not from the sender.
        /// </summary>
        public static event Action<AdAlbomData> OnSelected;

        [SerializeField]
        protected GameObject _linkObject;
        [SerializeField]
        protected GameObject _priceObject;
        [SerializeField]
        protected TextMeshProUGUI _link;
        [SerializeField]
        protected TextMeshProUGUI _price;
        [SerializeField]
        protected TextMeshProUGUI _title;
        [SerializeField]
        protected TextMeshProUGUI _description;
        [SerializeField]
        protected Transform _mediaParent;
        [SerializeField]
        protected RectTransform _uiItemsView;
        [SerializeField]
        protected GameObject _adText;
        protected AdAlbomData _albomData;

        public AdAlbomData AlbomData => _albomData;

        private void Start()
        {
            // Ratio of card width to items-view width. For example, a 300-wide card with a
            // 600-wide view gives 0.5, which halves the view's scale. It runs only once, so later
            // card resizes are not followed.
            float multyplyCoeff = (transform as RectTransform).rect.width/_uiItemsView.rect.width;
            _uiItemsView.localScale *= multyplyCoeff;
        }

        public virtual void Initialize<T>(T albomData) where T : AdAlbomData
        {
            base.Initialize(albomData);
            _albomData = albomData;

            // Only the first media item is previewed. The as-cast yields null if that item is not
            // an AdMediaData.
            AdMediaData mediaData = _albomData.FirstMediaData as AdMediaData;

            AlbomMedia mediaPrefab = mediaData is IImage ? _imagePrefab : _videoPrefab;
            AlbomMedia media = Instantiate(mediaPrefab, _mediaParent);
            // Index 0 draws the media first, behind the card's other children.
            media.transform.SetSiblingIndex(0);
            RectTransform mediaRectTransform = media.GetComponent<RectTransform>();
            // Anchors at 0 and 1 with zero offsets stretch the media to fill _mediaParent exactly.
            mediaRectTransform.anchorMin = Vector2.zero;
            mediaRectTransform.anchorMax = Vector2.one;
            mediaRectTransform.offsetMin = Vector2.zero;
            mediaRectTransform.offsetMax = Vector2.zero;

            media.Initialize(mediaData);

            if (string.IsNullOrEmpty(_albomData.link))
            {
                _linkObject.SetActive(false);
            }
            else
            {
                _linkObject.SetActive(true);
                _link.text = _albomData.link;
            }

            // A negative price hides the price row; a price of zero still shows "$ 0".
            if(mediaData.GetPrice() < 0)
            {
                _priceObject.SetActive(false);
            }
            else
            {
                _priceObject.SetActive(true);
                _price.text = "$ " + mediaData.GetPrice();
            }

            _title.text = mediaData.GetTitle();
            _description.text = mediaData.GetDescription();

            _adText.SetActive(_albomData.isAd);
        }

        public virtual void ButtonClickHandler()
        {
            OnSelected?.Invoke(_albomData);
        }
    }
}

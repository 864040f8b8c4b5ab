/*
 * Card for another user's personal album. The base sets the badge, then the first media item is
 * instantiated as an image or video child stretched over the whole card, and the title and
 * description are set. A click raises the static OnSelected event with the stored album.
 */
using Beebyte.Obfuscator;
using Data;
using System;
using TMPro;
using UnityEngine;

namespace UI
{
    [Skip]
    public class OtherPersonalAlbomPreviewer : AlbomPreviewer
    {
        public static event Action<PersonalAlbomData> OnSelected;

        [SerializeField]
        private TextMeshProUGUI _title;
        [SerializeField]
        private TextMeshProUGUI _description;
        private PersonalAlbomData _albomData;

        public void Initialize(PersonalAlbomData albomData)
        {
            base.Initialize(albomData);
            _albomData = albomData;

            // Same badge choice as the base; when neither flag is set, the base call has already
            // hidden the badge.
            if (albomData.HasVideo)
            {
                _albomModeImage.gameObject.SetActive(true);
                _albomModeImage.sprite = _hasVideoSprite;
            }
            else if (albomData.IsMultimedia)
            {
                _albomModeImage.gameObject.SetActive(true);
                _albomModeImage.sprite = _multimediaSprite;
            }

            // The as-cast yields null if the first item is not a PersonalMediaData.
            PersonalMediaData mediaData = _albomData.FirstMediaData as PersonalMediaData;

            AlbomMedia mediaPrefab = mediaData is IImage ? _imagePrefab : _videoPrefab;
            // Parented to the card itself rather than a separate media area; index 0 keeps it
            // behind the title and description.
            AlbomMedia media = Instantiate(mediaPrefab, transform);
            media.transform.SetSiblingIndex(0);

            RectTransform mediaRectTransform = media.GetComponent<RectTransform>();
            mediaRectTransform.anchorMin = Vector2.zero;
            mediaRectTransform.anchorMax = Vector2.one;
            mediaRectTransform.offsetMin = Vector2.zero;
            mediaRectTransform.offsetMax = Vector2.zero;
            
            media.Initialize(mediaData);

            _title.text = mediaData.GetTitle();
            _description.text = mediaData.GetDescription();
        }

        public void ButtonClickHandler()
        {
            OnSelected?.Invoke(_albomData);
        }
    }
}

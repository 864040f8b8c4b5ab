/*
 * Card for the user's own personal album. It fills the same content as the other personal card and
 * also shows the album's view count. AlbomData exposes the album last passed to Initialize, and a
 * click raises the static OnSelected event with it.
 */
using Beebyte.Obfuscator;
using Data;
using System;
using TMPro;
using UnityEngine;

namespace UI
{
    [Skip]
    public class PersonalAlbomPreviewer : AlbomPreviewer
    {
        public static event Action<MyPersonalAlbomData> OnSelected;

        [SerializeField]
        private ViewsShower _viewsShower;
        [SerializeField]
        private TextMeshProUGUI _title;
        [SerializeField]
        private TextMeshProUGUI _description;
        private MyPersonalAlbomData _albomData;

        public MyPersonalAlbomData AlbomData => _albomData;

        public void Initialize(MyPersonalAlbomData albomData)
        {
            base.Initialize(albomData);
            _albomData = albomData;
            // The count comes straight from the album's views field.
            _viewsShower.SetCount(_albomData.views);

            PersonalMediaData mediaData = _albomData.FirstMediaData as PersonalMediaData;

            AlbomMedia mediaPrefab = mediaData is IImage ? _imagePrefab : _videoPrefab;
            // Stretched over the whole card and moved to index 0 so the text stays on top.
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
            // Static event, so every card raises it and subscribers learn which album was chosen
            // from the argument.
            OnSelected?.Invoke(_albomData);
        }
    }
}

using System;
using Data;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Base for album views. It records the media it shows, raises a shared selection event
    /// carrying that media, and sizes its view from a given size.
    /// </summary>
    public abstract class AlbomMedia : MonoBehaviour, ISelectable, ICleanable
    {
        [SerializeField]
        protected RectTransform _view;

        [SerializeField]
        protected RawImage _rawImage;

        [SerializeField] protected Vector2 _defaultRatio = new Vector2(2, 3);
        public MediaData mediaData;
        /// <summary>
        /// Static, so one handler receives selections from every instance and stays registered
        /// until it is removed.
        /// </summary>
        public static event Action<MediaData> onSelected;


        public virtual void Initialize(MediaData mediaData)
        {
            this.mediaData = mediaData;
            
        }

        public virtual void AdjustSize(Vector2 size)
        {
            SetSize(size, false);
        }

        public void OnSelected()
        {
            onSelected?.Invoke(mediaData);
        }

        public virtual void Clean()
        {
            mediaData = null;
        }

        public virtual void OnSizeChanged()
        {

        }

        public virtual void Activate()
        {

        }

        public virtual void Deactivate()
        {

        }

        /// <summary>
        /// sizeDelta is set first, then fillParent chooses one of two resize helpers. AlbomImage
        /// passes texture dimensions here, or _defaultRatio while the texture is missing.
        /// </summary>
        protected void SetSize(Vector2 size, bool fillParent)
        {
            _view.sizeDelta = size;

            if (fillParent)
                _view.ResizeToFillParent();
            else _view.ResizeToFillParentSide();
        }
    }
}

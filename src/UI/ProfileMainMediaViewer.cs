/*
 * Shows a profile's main media either as an image or as a video, falling back to a default
 * picture. Data that implements IImage goes to the image player; anything else goes to the video
 * player, and the unused player is hidden. When _cleanOnDisable is set, both players are cleaned
 * whenever the object is disabled.
 */
using Data;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ProfileMainMediaViewer : MonoBehaviour
    {
        [SerializeField]
        private AlbomImage _albomImage;

        [SerializeField]
        private AlbomVideo _albomVideo;

        [SerializeField]
        private RawImage _rawImage;

        [SerializeField]
        private Texture2D _defaultProfPic;

        [SerializeField]
        private bool _cleanOnDisable = true;

        private void OnDisable()
        {
            if (_cleanOnDisable)
            {
                Clean();
            }
        }

        public void Initialize(ProfileMainMediaData profileMainMediaData)
        {
            // Null data, or a path that is null or empty, shows the default picture instead.
            if (profileMainMediaData == null || string.IsNullOrEmpty(profileMainMediaData.path))
            {
                SetDefault();
                return;
            }

            if (profileMainMediaData is IImage)
            {
                _albomVideo.gameObject.SetActive(false);
                _albomImage.gameObject.SetActive(true);
                _albomImage.Initialize(profileMainMediaData);
            }
            else
            {
                _albomImage.gameObject.SetActive(false);
                _albomVideo.gameObject.SetActive(true);
                _albomVideo.Initialize(profileMainMediaData);
            }
        }

        private void SetDefault()
        {
            _albomVideo.gameObject.SetActive(false);
            _albomImage.gameObject.SetActive(true);
            // The default texture goes straight onto the raw image instead of through the image
            // player's Initialize.
            _rawImage.texture = _defaultProfPic;
            _albomImage.AdjustSize(new Vector2(1, 1));
        }

        private void Clean()
        {
            _albomImage.Clean();
            _albomVideo.Clean();
        }
    }
}

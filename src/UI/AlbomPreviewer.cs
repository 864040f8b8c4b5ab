/*
 * Base for album cards. It holds the image and video prefabs that subclasses instantiate, and it
 * sets the badge from the album's video and multimedia flags. Subclasses call Initialize before
 * filling their own content.
 */
using Beebyte.Obfuscator;
using Data;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI
{
    [Skip]
    public class AlbomPreviewer : MonoBehaviour
	{
        [SerializeField]
        protected AlbomImage _imagePrefab;
        [SerializeField]
        protected AlbomVideo _videoPrefab;

        [SerializeField]
        private DescriptionElipseController _descriptionElipseController;

        [SerializeField]
        protected Image _albomModeImage;
        [SerializeField]
        protected Sprite _multimediaSprite;
        [SerializeField]
        protected Sprite _hasVideoSprite;

        /// <summary>
        /// Protected, so it is reached only through subclass Initialize methods that pass their
        /// narrower album types.
        /// </summary>
        protected void Initialize(AlbomData albomData)
        {
            // Clears the description ellipsis state left by whatever album the card showed before.
            _descriptionElipseController.Reset();
            // Video takes precedence over multimedia when both apply; with neither, the badge is
            // hidden, so a reused card drops the previous album's badge.
            if (albomData.HasVideo)
            {
                _albomModeImage.gameObject.SetActive(true);
                _albomModeImage.sprite = _hasVideoSprite;
            }
            else if(albomData.IsMultimedia)
            {
                _albomModeImage.gameObject.SetActive(true);
                _albomModeImage.sprite = _multimediaSprite;
            }
            else
            {
                _albomModeImage.gameObject.SetActive(false);
            }
        }
    }
}

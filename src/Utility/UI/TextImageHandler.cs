/*
 * Extends the text handler with an Image whose sprite can be replaced through SetSprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Utility.UI
{
    public class TextImageHandler : TextHandler, ISpriteSeter
    {
        #region Variables

        [SerializeField]
        protected Image _image;

        #endregion

        public void SetSprite(Sprite sprite)
        {
            _image.sprite = sprite;
        }
    }
}

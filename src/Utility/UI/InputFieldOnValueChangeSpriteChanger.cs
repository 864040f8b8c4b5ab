/*
 * Swaps an image between two sprites depending on whether an input field's text is empty, with
 * OnvalueChanged taking the field's new text.
 */
using UnityEngine;
using UnityEngine.UI;
using Utility.UI;

namespace Utility.UI
{
    public class InputFieldOnValueChangeSpriteChanger : MonoBehaviour
    {
        [SerializeField] private Image _image;
        [SerializeField] private Sprite _spriteFull;
        [SerializeField] private Sprite _spriteEmpty;
        
        public void OnvalueChanged(string value)
        {
            // Only the exact empty string picks the empty sprite; whitespace or a null value picks
            // the full one. Each branch assigns only when the sprite differs.
            if (value == string.Empty)
            {
                if (_image.sprite != _spriteEmpty)
                {
                    _image.sprite = _spriteEmpty;
                }
            }
            else
            {
                if (_image.sprite != _spriteFull)
                {
                    _image.sprite = _spriteFull;
                }
            }
        }
    }
}

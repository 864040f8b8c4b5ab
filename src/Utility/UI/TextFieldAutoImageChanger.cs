/*
 * Swaps the sprites on a set of images according to whether a text field is empty. SetText writes
 * the text, then applies the active sprites for null or empty text and the inactive sprites
 * otherwise; SetActive and SetInactive can also be called directly.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Utility.UI
{
    public class TextFieldAutoImageChanger : ActivityChanger, ITextHandler, ITextGeter, ITextSeter
    {
        [SerializeField] protected TextMeshProUGUI _text;
        [SerializeField] protected ItemImageData[] _itemsData;

        public override void SetActive()
        {
            foreach (var item in _itemsData)
            {
                item.image.sprite = item.spriteActive;
            }
        }

        public override void SetInactive()
        {
            foreach (var item in _itemsData)
            {
                item.image.sprite = item.spriteInactive;
            }
        }

        public string GetText()
        {
            return _text.text;
        }

        public void SetText(string text)
        {
            _text.text = text;

            // A null or empty string counts as active, so the active look marks an empty field.
            if (string.IsNullOrEmpty(text))
            {
                SetActive();
            }
            else
            {
                SetInactive();
            }
        }

        /// <summary>
        /// Holds one image and its pair of sprites, set in the inspector.
        /// </summary>
        [System.Serializable]
        public class ItemImageData
        {
            public Image image;
            public Sprite spriteActive;
            public Sprite spriteInactive;
        }
    }
}

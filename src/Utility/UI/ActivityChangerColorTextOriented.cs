/*
 * Adds text swaps to the color switching. Each state change first applies the base colors, then
 * writes the matching active or inactive string into every listed TextMeshPro field.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Utility.UI
{
    public class ActivityChangerColorTextOriented : ActivityChangerColorOriented
    {
        [SerializeField] protected ItemTextData[] _textItems;
        
        public override void SetActive()
        {
            base.SetActive();
            foreach (var item in _textItems)
            {
                item.textField.text = item.textActive;
            }
        }

        public override void SetInactive()
        {
            base.SetInactive();
            foreach (var item in _textItems)
            {
                item.textField.text = item.textInactive;
            }
        }

        /// <summary>
        /// Applies the active colors but writes the given text only into the first text entry and
        /// leaves the other text fields as they were; with an empty _textItems array the index
        /// access throws.
        /// </summary>
        public void SetActiveFirsTextItemAndAllColorItems(string text)
        {
            base.SetActive();
            _textItems[0].textField.text = text;
        }

        [System.Serializable]
        public class ItemTextData
        {
            public TextMeshProUGUI textField;
            public string textActive;
            public string textInactive;
        }
    }
}

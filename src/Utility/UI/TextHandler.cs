/*
 * Wraps a TextMeshPro UI text so its string can be read and written. ClickHandler raises
 * OnSelected with the handler itself, so a listener can tell which of several handlers was chosen.
 */
using System;
using TMPro;
using UnityEngine;
using Utility.UI;
using Zenject;

namespace Utility.UI
{
    public class TextHandler : MonoBehaviour, ITextSeter, ITextGeter
    {
        #region Variables

        [SerializeField]
        protected TextMeshProUGUI _textField;

        public event Action<TextHandler> OnSelected;

        #endregion

        public void SetText(string text)
        {
            _textField.text = text;
        }

        public string GetText()
        {
            return _textField.text;
        }

        public void ClickHandler()
        {
            OnSelected?.Invoke(this);
        }
    }
}

/*
 * Edits a main text field through a second field that follows the on-screen keyboard. Selecting
 * the main field hands editing to the keyboard field with the same text, the keyboard's reported
 * height positions that field, and closing the keyboard copies the text back. KeyboardHandler
 * supplies the open and close calls.
 */
using TMPro;
using UnityEngine;
using Utility.UI;

namespace Utility.UI
{
    public class KeyboardDoubleInput : KeyboardHandler
    {
        [SerializeField] private TMP_InputField _mainInput;
        [SerializeField] private TMP_InputField _keyboardInput;
        [SerializeField] private TextMeshProUGUI _keyboardText;

        protected override void OnKeyboardOpened(float heightInCanvasSpace)
        {
            _keyboardInput.gameObject.GetComponent<RectTransform>().anchoredPosition =
                new Vector2(0, heightInCanvasSpace);
        }

        protected override void OnKeyboardClosed()
        {
            OnKeyboardInputDeselected();
        }

        public void OnMainInputSelected()
        {
            _mainInput.DeactivateInputField(false);
            _keyboardInput.gameObject.SetActive(true);
            // Starts at y 2000 until OnKeyboardOpened moves it to the keyboard's height.
            _keyboardInput.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 2000);
            _keyboardInput.text = _mainInput.text;
            _keyboardText.enableWordWrapping = true;

            _keyboardInput.ActivateInputField();
        }

        public void OnKeyboardInputDeselected()
        {
            _keyboardInput.gameObject.SetActive(false);
            // Text typed in the keyboard field reaches the main field only here, when the keyboard
            // closes or this is called directly.
            _mainInput.text = _keyboardInput.text;
        }

        public void OnMainInputDeselected()
        {
            Debug.Log("deselected main input");
        }
    }
}

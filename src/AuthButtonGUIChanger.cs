/*
 * Colours an auth button's image and label as active only while every listed input field holds at
 * least _textMinLenght characters, rechecking all fields whenever any one of them changes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AuthButtonGUIChanger : MonoBehaviour
{
    [SerializeField] private Image _image;
    [SerializeField] private TextMeshProUGUI _text;
    [SerializeField] private Color _imageActiveColor;
    [SerializeField] private Color _imageInactiveColor;
    [SerializeField] private Color _textActiveColor;
    [SerializeField] private Color _textInactiveColor;
    [SerializeField] private TMP_InputField[] _inputFields;
    [SerializeField] private int _textMinLenght = 1;
    void Awake()
    {
        foreach (var item in _inputFields)
        {
            // Every field shares this handler, and it ignores the passed text and rescans all
            // fields; e.g. with _textMinLenght 1 and fields "a" and "", the second fails and
            // inactive colours apply. Colours stay as set in the editor until the first edit.
            item.onValueChanged.AddListener(CheckForState);
        }
    }
    void CheckForState(string text)
    {
        foreach (var field in _inputFields)
        {
            if (field.text.Length < _textMinLenght)
            {
                _image.color = _imageInactiveColor;
                _text.color = _textInactiveColor;
                return;
            }
        }
        _image.color = _imageActiveColor;
        _text.color = _textActiveColor;
    }
}

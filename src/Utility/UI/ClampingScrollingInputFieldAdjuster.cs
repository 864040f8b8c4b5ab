/*
 * Keeps a TextMeshPro rect at its layout preferred height plus a margin, and uses one alignment
 * for empty text and another once text exists. Because of ExecuteAlways, this also runs in the
 * editor.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
namespace Utility.UI
{

    [ExecuteAlways]
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class ClampingScrollingInputFieldAdjuster : PreferredHeightSeter
    {
        [SerializeField] private TextAlignmentOptions _alignmentWithText;
        [SerializeField] private TextAlignmentOptions _alignmentWithEmpty;
        [SerializeField] private bool _marginOnlyEmptyText;
        private TextMeshProUGUI _textField;
        protected override void Awake()
        {
            base.Awake();
            _textField = GetComponent<TextMeshProUGUI>();
        }
        public override void SetPreferredHeight()
        {
            // Example: a preferred height of 40 and a margin of 20 give 60 for empty text; with
            // _marginOnlyEmptyText set and non-empty text, the height stays at 40.
            float marginCount = _margin;
            if (_marginOnlyEmptyText && _textField.text.Length > 0)
            {
                marginCount = 0;
            }

            _rectTf.sizeDelta = new Vector2(_rectTf.sizeDelta.x, LayoutUtility.GetPreferredHeight(_rectTf) + marginCount);
        }

        protected override void Update()
        {
            base.Update();

            Debug.Log(_textField.text + "  " + _textField.text.Length);

            // Alignment is applied again every frame, so it follows typing without an event hook.
            if (_textField.text == string.Empty)
            {
                _textField.alignment = _alignmentWithEmpty;
            }
            else
            {
                _textField.alignment = _alignmentWithText;
            }
        }
    }
}

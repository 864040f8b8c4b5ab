// Stand-in for TextMesh Pro (TMPro): TMP_Text / TextMeshProUGUI / TextMeshPro keep their text and
// style values (no layout or rendering; the text's link tags are listed in textInfo.linkInfo),
// and TMP_InputField keeps its text and raises onValueChanged, onSelect, onEndEdit, onDeselect
// and onSubmit as TMP does; focusing it opens the on-screen keyboard and unfocusing closes it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public enum HorizontalAlignmentOptions { Left = 1, Center = 2, Right = 4, Justified = 8, Flush = 16, Geometry = 32 }
    public enum TextAlignmentOptions { TopLeft = 257, Top = 258, TopRight = 260, Left = 513, Center = 514, Right = 516, BottomLeft = 1025, Bottom = 1026, BottomRight = 1028 }

    public struct TMP_LinkInfo
    {
        internal string id;
        public string GetLinkID() => id;
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] float m_fontSize = 36f;
        [SerializeField] HorizontalAlignmentOptions m_HorizontalAlignment = HorizontalAlignmentOptions.Left;
        [SerializeField] int m_VerticalAlignment = 256;
        [SerializeField] bool m_enableWordWrapping = true;
        [SerializeField] bool m_enableVertexGradient;
        [SerializeField] Vector4 m_margin;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public void SetText(string sourceText) => text = sourceText;
        /// <summary>Fills {0}, {1}, {2} (with TMP's optional ":N" decimals) from the arguments.</summary>
        public void SetText(string sourceText, float arg0, float arg1 = 0, float arg2 = 0)
        {
            var args = new[] { arg0, arg1, arg2 };
            text = Regex.Replace(sourceText ?? "", @"\{(\d)(?::(\d))?\}", m => args[m.Groups[1].Value[0] - '0'].ToString(m.Groups[2].Success ? "F" + m.Groups[2].Value : "0.##"));
        }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public HorizontalAlignmentOptions horizontalAlignment { get => m_HorizontalAlignment; set => m_HorizontalAlignment = value; }
        public TextAlignmentOptions alignment
        {
            get => (TextAlignmentOptions)((int)m_HorizontalAlignment | m_VerticalAlignment);
            set { m_HorizontalAlignment = (HorizontalAlignmentOptions)((int)value & 0xFF); m_VerticalAlignment = (int)value & 0xFF00; }
        }
        public bool enableWordWrapping { get => m_enableWordWrapping; set => m_enableWordWrapping = value; }
        public bool enableVertexGradient { get => m_enableVertexGradient; set => m_enableVertexGradient = value; }
        public Vector4 margin { get => m_margin; set => m_margin = value; }
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }
        /// <summary>Lists the text's link tags (in order) in linkInfo.</summary>
        public TMP_TextInfo textInfo => new TMP_TextInfo
        {
            linkInfo = Regex.Matches(m_text ?? "", "<link=\"?([^\">]*)\"?>").Cast<Match>().Select(m => new TMP_LinkInfo { id = m.Groups[1].Value }).ToArray()
        };
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public static class TMP_TextUtilities
    {
        /// <summary>Plain: there is no text layout, so no point is over a link (-1).</summary>
        /// <summary>
        /// Lays the text on one line across its rect, every visible character as wide as the next,
        /// and answers the link under the position, or -1.
        /// </summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            var corners = new Vector3[4];
            text.rectTransform.GetWorldCorners(corners);
            var visible = Visible(text.text).Length;
            if (visible == 0 || position.x < corners[0].x || position.x > corners[2].x || position.y < corners[0].y || position.y > corners[2].y)
                return -1;
            var at = (int)((position.x - corners[0].x) / (corners[2].x - corners[0].x) * visible);
            var links = LinkSpans(text.text);
            return links.FindIndex(l => at >= l.start && at < l.start + l.length);
        }

        /// <summary>
        /// Where each link's characters stand among the visible ones.
        /// </summary>
        public static List<(int start, int length)> LinkSpans(string text) =>
            Regex.Matches(text ?? "", "<link=[^>]*>(.*?)</link>").Cast<Match>()
                .Select(m => (Visible(text.Substring(0, m.Index)).Length, Visible(m.Groups[1].Value).Length)).ToList();

        static string Visible(string text) => Regex.Replace(text ?? "", "<[^>]*>", "");
    }

    public class TMP_InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public enum InputType { Standard, AutoCorrect, Password }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = "";
        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected Graphic m_Placeholder;
        [SerializeField] ContentType m_ContentType;
        [SerializeField] InputType m_InputType;
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent(), m_OnSubmit = new SubmitEvent();
        [SerializeField] SelectionEvent m_OnSelect = new SelectionEvent(), m_OnDeselect = new SelectionEvent();

        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }
        public SubmitEvent onSubmit { get => m_OnSubmit; set => m_OnSubmit = value; }
        public SelectionEvent onSelect { get => m_OnSelect; set => m_OnSelect = value; }
        public SelectionEvent onDeselect { get => m_OnDeselect; set => m_OnDeselect = value; }
        public TMP_Text textComponent { get => m_TextComponent; set { m_TextComponent = value; ForceLabelUpdate(); } }
        public Graphic placeholder { get => m_Placeholder; set => m_Placeholder = value; }
        public ContentType contentType
        {
            get => m_ContentType;
            set { m_ContentType = value; if (value == ContentType.Password || value == ContentType.Pin) m_InputType = InputType.Password; else if (value == ContentType.Standard) m_InputType = InputType.Standard; }
        }
        public InputType inputType { get => m_InputType; set => m_InputType = value; }
        public bool isFocused { get; private set; }
        public int caretPosition { get => m_Caret; set => m_Caret = Mathf.Clamp(value, 0, m_Text.Length); }
        int m_Caret;

        /// <summary>Setting a different text raises onValueChanged.</summary>
        public string text { get => m_Text; set => SetText(value); }
        void SetText(string value)
        {
            value = value ?? "";
            if (value == m_Text) return;
            m_Text = value;
            m_Caret = Math.Min(m_Caret, m_Text.Length);
            ForceLabelUpdate();
            m_OnValueChanged.Invoke(m_Text);
        }

        /// <summary>Shows the text on textComponent (masked for Password) and shows the placeholder only when empty.</summary>
        public void ForceLabelUpdate()
        {
            if (m_TextComponent != null) m_TextComponent.text = m_InputType == InputType.Password ? new string('*', m_Text.Length) : m_Text;
            if (m_Placeholder != null) m_Placeholder.enabled = m_Text.Length == 0;
        }

        /// <summary>Focuses the field (as a tap on it does), if active and interactable, and opens the on-screen keyboard.</summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable() || isFocused) return;
            isFocused = true;
            m_Caret = m_Text.Length;
            TouchScreenKeyboard.Open(m_Text);
        }
        /// <summary>Unfocuses and closes the on-screen keyboard; a focused field raises onEndEdit.</summary>
        public void DeactivateInputField(bool clearSelection = false)
        {
            if (!isFocused) return;
            isFocused = false;
            TouchScreenKeyboard.visible = false;
            m_OnEndEdit.Invoke(m_Text);
        }
        public void MoveToEndOfLine(bool shift, bool ctrl) => m_Caret = m_Text.Length;

        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); m_OnSelect.Invoke(m_Text); ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); m_OnDeselect.Invoke(m_Text); base.OnDeselect(eventData); }
        /// <summary>The keyboard's done/return: raises onSubmit, then ends editing.</summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnSubmit.Invoke(m_Text);
            DeactivateInputField();
        }
        protected override void OnDisable() { if (isFocused) DeactivateInputField(); base.OnDisable(); }
    }
}

/*
 * Scrolls a line of UI text leftward inside its parent, marquee style, when the text is wider than
 * the parent or when _animateShortText is set. Awake records the layout and alignment and then
 * sets up two per-frame subscriptions. One pauses scrolling while an optional input field has
 * focus and resumes it afterwards, and the other shifts the text while scrolling is on.
 * EnableMovement anchors the text to the parent's left edge at its preferred width, and
 * DisableMovement puts the recorded layout back.
 */
using System;
using TMPro;
using UniRx;
using UnityEngine;

namespace Utility.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(TextMeshProUGUI))]
    [RequireComponent(typeof(PreferredWidthSeter))]
    public class TextAutomover : MonoBehaviour, ITextSeter
    {
        #region Variables

        [SerializeField]
        private float _speed = 100f;
        [SerializeField]
        private TMP_InputField _inputField;
        [SerializeField]
        private bool _animateShortText; // If preferred width is less then parent rectransform width. But start from left
        [SerializeField]
        private bool _activateOnStart;

        private TextMeshProUGUI _textField;
        private RectTransform _rectTf;
        private RectTransform _parentRectTf;
        private PreferredWidthSeter _preferredWidthSeter;
        private HorizontalAlignmentOptions _defaultAlignment;
        private bool _isActive;

        private Vector2 _defaultPivot;
        private Vector2 _defaultAnchorMin;
        private Vector2 _defaultAnchorMax;
        private Vector2 _defaultOffsetMin;
        private Vector2 _defaultOffsetMax;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        #endregion

        private void Awake()
        {
            _rectTf = gameObject.GetComponent<RectTransform>();
            // The object must have a parent with a RectTransform, whose width is both the visible
            // window and the wrap point.
            _parentRectTf = transform.parent.GetComponent<RectTransform>();
            _textField = gameObject.GetComponent<TextMeshProUGUI>();
            _preferredWidthSeter = gameObject.GetComponent<PreferredWidthSeter>();
            _defaultAlignment = _textField.horizontalAlignment;

            //Store default txt setting
            _defaultPivot = _rectTf.pivot;
            _defaultAnchorMin = _rectTf.anchorMin;
            _defaultAnchorMax = _rectTf.anchorMax;
            _defaultOffsetMin = _rectTf.offsetMin;
            _defaultOffsetMax = _rectTf.offsetMax;

            // These subscriptions belong to _disposables rather than to the component, so they
            // keep firing while it is disabled and end only when OnDestroy disposes them.
            if (_inputField != null)
                Observable
                    .EveryUpdate()
                    .Subscribe(_ => CheckFocusing())
                    .AddTo(_disposables);

            Observable
                .EveryUpdate()
                .Where(_ => _isActive)
                .Subscribe(_ => Move())
                .AddTo(_disposables);
        }

        private void Start()
        {
            if (_activateOnStart)
                EnableMovement();
        }

        private void OnDestroy()
        {
            _disposables.Dispose();
        }

        public void EnableMovement()
        {
            float preferred = _preferredWidthSeter.GetPreferredWidth;
            if (!_animateShortText)
            {
                // Example: a preferred width of 180 in a 200-wide parent returns here, leaving
                // _isActive false and the default layout in place.
                if (preferred <= _parentRectTf.rect.width) // If txt is smaller then parent
                    return;
            }

            // A left pivot and left anchors make anchoredPosition.x the offset of the text's left
            // side from the parent's left side, and Move relies on this.
            _rectTf.pivot = new Vector2(0, _rectTf.pivot.y);
            _rectTf.anchorMin = new Vector2(0, 0);
            _rectTf.anchorMax = new Vector2(0, 1);
            _textField.horizontalAlignment = HorizontalAlignmentOptions.Left;
            _preferredWidthSeter.enabled = true;
            _preferredWidthSeter.SetPreferredWidth();
            _rectTf.anchoredPosition = new Vector2(0, _rectTf.anchoredPosition.y);

            _isActive = true;
        }

        public void DisableMovement()
        {
            _rectTf.pivot = _defaultPivot;
            _rectTf.anchorMin = _defaultAnchorMin;
            _rectTf.anchorMax = _defaultAnchorMax;
            _rectTf.offsetMin = _defaultOffsetMin;
            _rectTf.offsetMax = _defaultOffsetMax;
            _textField.horizontalAlignment = _defaultAlignment;
            _preferredWidthSeter.SetPreferredWidth();
            _preferredWidthSeter.enabled = false;

            // Moves the caret after the last character once the text is back in its editing
            // layout.
            if (_inputField != null)
                _inputField.caretPosition = _inputField.text.Length;

            _isActive = false;
        }

        private void Move()
        {
            var delta = _speed * Time.deltaTime;
            float newPosX = _rectTf.anchoredPosition.x - delta; // Get pos X *отнимаем delta

            float txtWidth = _rectTf.sizeDelta.x;

            // Wraps once the text's right edge has passed the parent's left edge. Example: speed
            // 100 at 0.02 s moves 2 units per frame; a 300-wide text starts at 0, wraps when x
            // would drop below -300, and restarts at the parent width, say 200, coming in from the
            // right.
            if (-newPosX > txtWidth)
                newPosX = _parentRectTf.rect.width; // Set start pos

            _rectTf.anchoredPosition = new Vector2(newPosX, _rectTf.anchoredPosition.y);
        }

        private void CheckFocusing()
        {
            // Focus stops scrolling and restores the layout for editing; losing focus tries to
            // start scrolling again.
            if (_inputField.isFocused)
            {
                if (_isActive)
                    DisableMovement();
            }
            else
            {
                if (!_isActive)
                    EnableMovement();
            }
        }

        public void SetText(string text)
        {
            // Disabling first returns the layout to its recorded defaults, so EnableMovement
            // measures the new text from that state and restarts at x 0.
            _textField.text = text;
            DisableMovement();
            EnableMovement();
        }
    }
}

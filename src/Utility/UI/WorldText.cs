/*
 * A world-space label that drifts along a direction, scrolls its text sideways inside a mask when
 * the text is too wide, and reports through two static events. A click raises OnClicked with the
 * label's ad data and position, then plays a half-second shrink. OnInvisibled passes the instance
 * and fires when that shrink ends, or when the label has stayed off screen for three seconds.
 * Scrolling needs the renderer to be visible, but drift does not.
 */
using System;
using System.Collections;
using DG.Tweening;
using UniRx;
using UnityEngine;

namespace Utility.UI
{
    public class WorldText : MonoBehaviour, ITextSeter, IClickable
    {
        #region Variables

        [SerializeField]
        private float _speed = 10f;
        [SerializeField]
        private Transform _mask;
        [SerializeField]
        private RectTransform _textRectTf;
        [SerializeField]
        private TMPro.TextMeshPro _textField;
        [SerializeField]
        private PreferredWidthSeter _preferredWidthSeter;
        [SerializeField]
        private bool _animateShortText; // If preferred width is less then parent rectransform width. But start from left
        [SerializeField]
        private bool _activateOnStart;

        private TMPro.HorizontalAlignmentOptions _defaultAlignment;
        private bool _isActive;
        private bool _isVisible;

        private Vector2 _defaultPivot;
        private Vector2 _defaultAnchorMin;
        private Vector2 _defaultAnchorMax;
        private Vector2 _defaultOffsetMin;
        private Vector2 _defaultOffsetMax;

        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        private Data.AdAndOwnerData _adAndOwnerData;
        private DG.Tweening.Tween _scaleDownTween;
        /// <summary>
        /// Move adds this vector times the frame time, so its length is world units per second.
        /// </summary>
        private Vector3 _direction;
        private Coroutine _waitAndResetCoroutine;

        /// <summary>
        /// Static events: one subscriber hears from every WorldText instance.
        /// </summary>
        public static event Action<WorldText> OnInvisibled;
        public static event Action<Data.AdAndOwnerData,Vector3> OnClicked;

        #endregion

        private void Awake()
        {
            // SetAutoKill(false) keeps the tween alive after it completes, so OnObjectClicked can
            // Restart it for each click instead of building a new one.
            _scaleDownTween = transform.DOScale(Vector3.zero, 0.5f).SetAutoKill(false).OnComplete(() => { OnInvisibled?.Invoke(this); });
            _defaultAlignment = _textField.horizontalAlignment;

            //Store default txt setting
            _defaultPivot = _textRectTf.pivot;
            _defaultAnchorMin = _textRectTf.anchorMin;
            _defaultAnchorMax = _textRectTf.anchorMax;
            _defaultOffsetMin = _textRectTf.offsetMin;
            _defaultOffsetMax = _textRectTf.offsetMax;

            Observable
                .EveryUpdate()
                .Where(_ => _isActive && _isVisible)
                .Subscribe(_ => Animate())
                .AddTo(_disposables);

            // Drift shares the _isActive flag with scrolling, so a label whose text fits the mask,
            // with _animateShortText off, does not drift.
            Observable
                .EveryUpdate()
                .Where(_ => _isActive)
                .Subscribe(_ => Move())
                .AddTo(_disposables);
        }

        private IEnumerator WaitAndReserve()
        {
            yield return new WaitForSeconds(3f);

            // Fires only if the label has not come back into view during the wait.
            if(!_isVisible)
            {
                OnInvisibled?.Invoke(this);
            }
        }

        private void Start()
        {
            if (_activateOnStart)
                EnableMovement();
        }

        private void OnEnable()
        {
            // Undoes the zero scale left by a finished shrink, so an instance shown again starts
            // at full size.
            transform.localScale = Vector3.one;
        }

        private void OnDestroy()
        {
            _disposables.Dispose();
        }

        /// <summary>
        /// Unity sends this when a renderer on this object becomes visible to a camera; the flag
        /// lets scrolling run.
        /// </summary>
        public void OnBecameVisible()
        {
            _isVisible = true;
        }

        public void OnBecameInvisible()
        {
            _isVisible = false;
            // StartCoroutine cannot run on an inactive object, so the three-second check is armed
            // only while active. Any earlier check is stopped, so only the latest one counts.
            if (gameObject.activeInHierarchy)
            {
                if (_waitAndResetCoroutine != null)
                    StopCoroutine(_waitAndResetCoroutine);
                _waitAndResetCoroutine = StartCoroutine(WaitAndReserve());
            }
        }

        public void Initialize(string text, Data.AdAndOwnerData adAndOwnerData, Vector3 direction)
        {
            SetText(text);

            _adAndOwnerData = adAndOwnerData;

            _direction = direction;
        }

        public void EnableMovement()
        {
            float preferred = _preferredWidthSeter.GetPreferredWidth;
            if (!_animateShortText)
            {
                // The mask's x scale serves as the visible width here and as the wrap position in
                // Animate.
                if (preferred <= _mask.localScale.x) // If txt is smaller then parent
                    return;
            }

            _textRectTf.pivot = new Vector2(0, _textRectTf.pivot.y);
            _textRectTf.anchorMin = new Vector2(0, 0);
            _textRectTf.anchorMax = new Vector2(0, 1);
            _textField.horizontalAlignment = TMPro.HorizontalAlignmentOptions.Left;
            _preferredWidthSeter.enabled = true;
            _preferredWidthSeter.SetPreferredWidth();
            _textRectTf.anchoredPosition = new Vector2(0, _textRectTf.anchoredPosition.y);

            _isActive = true;
        }

        public void DisableMovement()
        {
            _textRectTf.pivot = _defaultPivot;
            _textRectTf.anchorMin = _defaultAnchorMin;
            _textRectTf.anchorMax = _defaultAnchorMax;
            _textRectTf.offsetMin = _defaultOffsetMin;
            _textRectTf.offsetMax = _defaultOffsetMax;
            _textField.horizontalAlignment = _defaultAlignment;
            _preferredWidthSeter.SetPreferredWidth();
            _preferredWidthSeter.enabled = false;

            _isActive = false;
        }

        private void Animate()
        {
            var delta = _speed * Time.deltaTime;
            float newPosX = _textRectTf.anchoredPosition.x - delta; // Get pos X *отнимаем delta

            float txtWidth = _textRectTf.sizeDelta.x;

            // Example: speed 10 at 0.02 s moves 0.2 per frame; a 4-wide text wraps once x passes
            // -4 and reappears at the mask width.
            if (-newPosX > txtWidth)
                newPosX = _mask.localScale.x; // Set start pos

            _textRectTf.anchoredPosition = new Vector2(newPosX, _textRectTf.anchoredPosition.y);
        }

        private void Move()
        {
            transform.position += _direction * Time.deltaTime;
        }

        public void SetText(string text)
        {
            _textField.text = text;
            // Resetting to the recorded layout before enabling makes EnableMovement measure the
            // new text and restart the scroll.
            DisableMovement();
            EnableMovement();
        }

        public void OnObjectClicked()
        {
            OnClicked?.Invoke(_adAndOwnerData, transform.position);
            // Replays the same shrink tween, which ends by raising OnInvisibled for this label.
            _scaleDownTween.Restart();
        }
    }
}

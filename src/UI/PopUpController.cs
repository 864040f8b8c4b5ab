/*
 * Modal pop-up with a title, a description and one or two buttons, shown with a scale-up tween and
 * hidden with a scale-down tween. Each Show call wires Hide and the caller's actions onto the
 * buttons. Hide removes every listener from both buttons, so the actions of one showing do not
 * carry into the next.
 */
using DG.Tweening;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI
{
    public class PopUpController : MonoBehaviour
    {
        [SerializeField]
        private Transform _view;

        [SerializeField]
        private TextMeshProUGUI _title;

        [SerializeField]
        private TextMeshProUGUI _description;

        [SerializeField]
        private Button _okButton;

        [SerializeField]
        private Button _cancelButton;

        [SerializeField]
        private Button _backgroundButton;

        [SerializeField]
        private GameObject _verticalLine;

        [SerializeField]
        private float _animationDuration = 0.2f;

        /// <summary>
        /// The running show or hide tween. It is killed at the start of each Show, so an earlier
        /// Hide's completion cannot deactivate the pop-up that was just opened.
        /// </summary>
        private Tween _tween;

        public void ShowWithOneButton(string title = "", string description = "", UnityAction buttonAction = null, string buttonName = "Ok",
             Color? titleColor = null, Color? descriptionColor = null, bool enableBackgroundCancelButton = false)
        {
            _tween?.Kill();

            _title.text = title;
            _description.text = description;

            // Listeners are added, not replaced; they are removed only in Hide.
            _okButton.onClick.AddListener(Hide);

            if (buttonAction != null)
            {
                _okButton.onClick.AddListener(buttonAction);
            }

            _okButton.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = buttonName;

            // A null colour falls back to white.
            _title.color = titleColor == null ? Color.white : (Color)titleColor;
            _description.color = descriptionColor == null ? Color.white : (Color)descriptionColor;

            _cancelButton.gameObject.SetActive(false);
            _verticalLine.SetActive(false);

            RectTransform rectTransform = _okButton.gameObject.GetComponent<RectTransform>();

            // With anchorMin at zero and zero offsets, the OK button stretches from the left edge
            // and fills the row left free by the hidden cancel button.
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;

            _backgroundButton.enabled = enableBackgroundCancelButton;

            gameObject.SetActive(true);
            // The scale starts at zero so the tween grows the panel from nothing.
            _view.localScale = Vector3.zero;
            _tween = _view.DOScale(Vector3.one, _animationDuration);

            _tween.Play();
        }

        public void ShowWithTwoButton(string title = "", string description = "", UnityAction firstButtonAction = null, UnityAction secondButtonAction = null,
            string firstButtonName = "Ok", string secondButtonName = "Cancel",
            Color? titleColor = null, Color? descriptionColor = null, bool enableBackgroundCancelButton = false)
        {
            _tween?.Kill();

            _title.text = title;
            _description.text = description;

            _okButton.onClick.AddListener(Hide);
            _cancelButton.onClick.AddListener(Hide);

            if (firstButtonAction != null)
            {
                _okButton.onClick.AddListener(firstButtonAction);
            }
            if (secondButtonAction != null)
            {
                _cancelButton.onClick.AddListener(secondButtonAction);
            }

            _okButton.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = firstButtonName;
            _cancelButton.gameObject.GetComponentInChildren<TextMeshProUGUI>().text = secondButtonName;

            _title.color = titleColor == null ? Color.white : (Color)titleColor;
            _description.color = descriptionColor == null ? Color.white : (Color)descriptionColor;

            _cancelButton.gameObject.SetActive(true);
            _verticalLine.SetActive(true);

            RectTransform rectTransform = _okButton.gameObject.GetComponent<RectTransform>();

            // An anchorMin x of 0.5 starts the OK button at the middle, so it no longer covers the
            // left half where the cancel button and divider are shown.
            rectTransform.anchorMin = new Vector2(0.5f, 0f);
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;

            _backgroundButton.enabled = enableBackgroundCancelButton;

            gameObject.SetActive(true);
            _view.localScale = Vector3.zero;
            _tween = _view.DOScale(Vector3.one, _animationDuration);

            _tween.Play();
        }

        public void Hide()
        {
            _okButton.onClick.RemoveAllListeners();
            _cancelButton.onClick.RemoveAllListeners();

            _backgroundButton.enabled = false;

            // Listeners are stripped before the tween, so clicks during the close do nothing. The
            // texts are cleared and the root scale reset only once the tween finishes.
            _tween = _view.DOScale(Vector2.zero, _animationDuration);
            _tween.onComplete = () =>
            {
                gameObject.SetActive(false);
                _title.text = "";
                _description.text = "";
                transform.localScale = Vector3.one;
            };
            _tween.Play();
        }
    }
}

/*
 * Form that sends the typed text through RequestManager.SendReport. The field is cleared each time
 * the form is shown. On success the form closes and a confirmation appears; on failure it stays
 * open with the text intact and a general error message is shown.
 */
using Scriptables;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class HelperPopUp : MonoBehaviour
    {
        [SerializeField]
        private TMP_InputField _input;

        [SerializeField]
        private Button _okButton;

        [SerializeField]
        private Button _cancelButton;

        private void Awake()
        {
            _okButton.onClick.AddListener(SendReport);
            _cancelButton.onClick.AddListener(CloseView);
        }

        private void OnEnable()
        {
            _input.text = string.Empty;
        }

        private void SendReport()
        {
            // The simple loading indicator is placed at this form's position, with a transparent
            // input blocker.
            PopUpManager.Instance.ShowLoading(null, LoadingType.Simple, InputDisablerType.Transparent, transform.position);

            RequestManager.SendReport(_input.text,
                (string _) =>
                {
                    PopUpManager.Instance.HideLoading(LoadingType.Simple);
                    CloseView();
                    PopUpManager.Instance.ShowDisappearingPopUpPrefab("Your message has been sent successfully.\nOur staff will contact you by email.");
                },
                (code, message) =>
                {
                    PopUpManager.Instance.HideLoading(LoadingType.Simple);
                    PopUpManager.Instance.ShowDisappearingPopUpPrefab(string.Format(Messages.Instance.SomethingWentWrongSentFormat, "a message"));
                });
        }

        private void CloseView()
        {
            gameObject.SetActive(false);
        }
    }
}

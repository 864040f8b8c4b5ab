/*
 * Validates an old, new and repeated password locally, sends a change request and shows field
 * errors returned by the server under the matching inputs. Local checks run in a fixed order:
 * empty fields first, then a mismatch, then the minimum length from settings, and the first
 * failing stage stops the request. A successful response without field errors releases the
 * addressable asset above this view, logs the user out and shows an updated message. Any typing
 * clears all messages, and disabling the view empties the fields.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json.Linq;

public class PasswordChanger : MonoBehaviour
{
    [SerializeField] private TMP_InputField _oldPassword;
    [SerializeField] private TMP_InputField _newPassword;
    [SerializeField] private TMP_InputField _repeatPassword;
    [SerializeField] private TextMeshProUGUI _oldPasswordValidation;
    [SerializeField] private TextMeshProUGUI _newPasswordValidation;
    [SerializeField] private TextMeshProUGUI _repeatPasswordValidation;
    [SerializeField] private Button _okButton;
    [SerializeField] private Button _cancellButton;

    private readonly string _emtyFieldValidation = "Fill in the field";
    private readonly string _passwordsNotMatchValidation = "Passwords do not match";
    private readonly string _shortPasswordValidation = "Password must have at least {0} characters";
    private readonly string _wrongOldPasswordValidation = "Password is incorrect";

    private void Awake()
    {
        _oldPassword.onValueChanged.AddListener(HideValidationns);
        _newPassword.onValueChanged.AddListener(HideValidationns);
        _repeatPassword.onValueChanged.AddListener(HideValidationns);
        _okButton.onClick.AddListener(ChangePassword);
        _cancellButton.onClick.AddListener(CloseView);
    }

    private void OnDisable()
    {
        Reset();
    }

    private void ChangePassword()
    {
        bool hasErrors = false;

        // Each empty field gets its own message before the method returns, so all three messages
        // show at once.
        if (string.IsNullOrEmpty(_oldPassword.text))
        {
            _oldPasswordValidation.text = _emtyFieldValidation;
            hasErrors = true;
        }

        if (string.IsNullOrEmpty(_newPassword.text))
        {
            _newPasswordValidation.text = _emtyFieldValidation;
            hasErrors = true;
        }

        if (string.IsNullOrEmpty(_repeatPassword.text))
        {
            _repeatPasswordValidation.text = _emtyFieldValidation;
            hasErrors = true;
        }

        if (hasErrors)
        {
            return;
        }

        // The mismatch is checked before the length, so two short passwords that differ report
        // only the mismatch.
        if (_newPassword.text != _repeatPassword.text)
        {
            _repeatPasswordValidation.text = _passwordsNotMatchValidation;

            return;
        }

        // With a minimum of 8, "abc123" shows "Password must have at least 8 characters" under
        // both new-password fields.
        if (_newPassword.text.Length < Scriptables.Settings.Instance.PasswordMinLenght)
        {
            _newPasswordValidation.text = string.Format(_shortPasswordValidation, Scriptables.Settings.Instance.PasswordMinLenght);
            _repeatPasswordValidation.text = string.Format(_shortPasswordValidation, Scriptables.Settings.Instance.PasswordMinLenght);

            return;
        }

        SendRequestToChangePassword();
    }

    private void SendRequestToChangePassword()
    {
        // A transparent input blocker stays up until one of the two callbacks hides the loading
        // indicator.
        UI.PopUpManager.Instance.ShowLoading(loadingType: UI.LoadingType.Simple, inputDisablerType: UI.InputDisablerType.Transparent, worldPos: transform.position);

        RequestManager.ChangePassword(_oldPassword.text, _newPassword.text, OnRequestSuccess, OnRequestError);
    }

    private void OnRequestSuccess(string content)
    {
        Debug.Log(content);

        UI.PopUpManager.Instance.HideLoading(loadingType: UI.LoadingType.Simple);

        bool hasErrors = false;

        JObject json = null;

        // A body that isn't JSON leaves json null, which counts as no field errors and takes the
        // success path.
        try
        {
            json = JObject.Parse(content);
        }
        catch { }

        // The server can report field errors inside a success response, keyed by field name; a
        // newPassword error is shown under both new-password fields.
        if (json != null && json.ContainsKey("oldPassword"))
        {
            var message = json.GetValue("oldPassword").ToString();
            
            _oldPasswordValidation.text = message;

            hasErrors = true;
        }
        if (json != null && json.ContainsKey("newPassword"))
        {
            var message = json.GetValue("newPassword").ToString();
            
            _newPasswordValidation.text = message;
            _repeatPasswordValidation.text = message;

            hasErrors = true;
        }

        if (!hasErrors)
        {
            // Field errors leave the view open so the user can correct them; only a response
            // without them ends the session.
            GetComponentInParent<Utility.AddressableReleaser>().Release();
            AppManager.Instance.LogOut();

            UI.PopUpManager.Instance.ShowDisappearingPopUpPrefab(Scriptables.Messages.Instance.Updated, duration: 2);
        }
    }

    private void OnRequestError(int code, string error)
    {
        UI.PopUpManager.Instance.HideLoading(loadingType: UI.LoadingType.Simple);
        // Any transport or status error gets one generic message, and the field messages are left
        // as they were.
        UI.PopUpManager.Instance.ShowDisappearingPopUpPrefab(string.Format(Scriptables.Messages.Instance.SomethingWentWrongUpdatingFormat, "your password"),
                                                            duration: 2);
    }

    private void HideValidationns(string text)
    {
        _oldPasswordValidation.text = null;
        _newPasswordValidation.text = null;
        _repeatPasswordValidation.text = null;
    }

    private void CloseView()
    {
        gameObject.SetActive(false);
    }

    private void Reset()
    {
        // Setting the text raises the change event when a field held text, which already clears
        // the messages; the explicit call covers fields that were already empty.
        _oldPassword.text = null;
        _newPassword.text = null;
        _repeatPassword.text = null;
        HideValidationns(null);
    }
}

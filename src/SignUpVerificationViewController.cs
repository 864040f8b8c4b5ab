/*
 * Shows one code-entry panel for either flow, chosen by which Build method the caller uses. Build
 * stores the callbacks and the flow, clears both texts and shows the panel. Confirm sends the
 * trimmed code, with the verification token held by AuthenticationManager, to that flow's
 * RequestManager call. Every answer hides the loader, and only a success also hides the panel.
 */
using System;
using Data.Response;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The code step of sign-up and of password recovery: the user types the code the server sent,
/// it is checked with AuthenticationManager.VerificationToken, and on success the session token
/// goes to onVerified. A wrong code is shown under the field; back hands over to onBack.
/// </summary>
public class SignUpVerificationViewController : MonoBehaviour
{
    [SerializeField] private TMP_InputField _codeInput;
    [SerializeField] private TextMeshProUGUI _validation;
    [SerializeField] private Button _confirmButton;
    [SerializeField] private Button _backButton;
    /// <summary>
    /// Sign-up only: asks for a new code with the same username and password.
    /// </summary>
    [SerializeField] private Button _resendCodeButton;

    private Action<string> _onVerified;
    private Action _onBack;
    /// <summary>
    /// Only the sign-up Build sets these, and only the resend handler reads them; the recovery
    /// Build hides that button.
    /// </summary>
    private string _username;
    private string _password;
    private bool _isPasswordRecovery;

    private void Awake()
    {
        // Any edit clears the shown error, so the message from a previous attempt goes away as
        // soon as the user types.
        _codeInput.onValueChanged.AddListener(_ => _validation.text = string.Empty);
        _confirmButton.onClick.AddListener(ConfirmButtonClickHandler);
        _backButton.onClick.AddListener(BackButtonClickHandler);
        _resendCodeButton.onClick.AddListener(ResendCodeButtonClickHandler);
    }

    public void BuildForSignUpVerification(Action<string> onVerified, Action onBack, string username, string password)
    {
        _username = username;
        _password = password;
        Build(onVerified, onBack, false);
    }

    public void BuildPasswordRecoveryVerification(Action<string> onVerified, Action onBack)
    {
        Build(onVerified, onBack, true);
    }

    private void Build(Action<string> onVerified, Action onBack, bool isPasswordRecovery)
    {
        _onVerified = onVerified;
        _onBack = onBack;
        _isPasswordRecovery = isPasswordRecovery;
        // Clearing both texts lets a reused panel start empty for each new flow.
        _codeInput.text = string.Empty;
        _validation.text = string.Empty;
        _resendCodeButton.gameObject.SetActive(!isPasswordRecovery);
        gameObject.SetActive(true);
    }

    private void ConfirmButtonClickHandler()
    {
        // Whitespace-only input counts as empty: "  " trims to "", so the not-empty message is
        // shown and no request is sent.
        string code = _codeInput.text.Trim();
        if (code == string.Empty)
        {
            _validation.text = AuthenticationManager.Instance.VALIDATION_NOT_EMPTY;
            return;
        }

        // The loader stays up until one of the two callbacks hides it.
        PopUpManager.Instance.ShowLoading();
        // The token is read when the user confirms, so a token replaced by a resend is the one
        // sent with the new code.
        string verificationToken = AuthenticationManager.Instance.VerificationToken;
        if (_isPasswordRecovery)
            RequestManager.VerifyPasswordRecoveryCode(verificationToken, code, OnVerified, OnVerificationError);
        else
            RequestManager.VerifySignUpCode(verificationToken, code, OnVerified, OnVerificationError);
    }

    private void OnVerified(AuthVerification response)
    {
        PopUpManager.Instance.HideLoading();
        gameObject.SetActive(false);
        // The panel is hidden before the callback runs, so the callback can show the next panel.
        // Only the session token from the response is passed on.
        _onVerified?.Invoke(response.Data.Token);
    }

    private void OnVerificationError(int code, string error)
    {
        PopUpManager.Instance.HideLoading();
        // A 422 means the server refused the code and shows the wrong-PIN text. Any other code
        // shows the generic text.
        switch (code)
        {
            case (int)ResponseCode.UNPROCESSABLE_ENTITY:
                _validation.text = AuthenticationManager.Instance.VALIDATION_WRONG_PIN;
                break;
            default:
                _validation.text = AuthenticationManager.Instance.VALIDATION_SOMETHING_WENT_WRONG;
                break;
        }
    }

    private void BackButtonClickHandler()
    {
        // Hides the panel before handing control back, in the same order as on success.
        gameObject.SetActive(false);
        _onBack?.Invoke();
    }

    private void ResendCodeButtonClickHandler()
    {
        PopUpManager.Instance.ShowLoading();
        // The new token from the answer replaces the stored verification token, so the next
        // confirm is checked against the new code. The field is emptied for that code.
        RequestManager.RequireSignUpVerificationCode(_username, _password, response =>
        {
            PopUpManager.Instance.HideLoading();
            AuthenticationManager.Instance.VerificationToken = response.Data.Token;
            _codeInput.text = string.Empty;
        }, (_, _) =>
        {
            // Both error arguments are ignored, so any failure shows the generic text.
            PopUpManager.Instance.HideLoading();
            _validation.text = AuthenticationManager.Instance.VALIDATION_SOMETHING_WENT_WRONG;
        });
    }
}

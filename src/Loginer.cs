/*
 * Drives the login view. Awake wires the fields and buttons, and the login handler checks the
 * fields locally. Only when every message label is empty does it send the credentials through
 * RequestManager. Success stores username, password and token in RuntimeData and hands over to
 * AuthenticationManager, while failure writes a message chosen by response code. Labels are
 * cleared on enable and on every edit, so their text doubles as the validation state.
 */
using UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;

public class Loginer : MonoBehaviour
{
    [SerializeField] private TMP_InputField _usernameInput;
    [SerializeField] private TMP_InputField _passwordInput;
    [SerializeField] private TextMeshProUGUI _globalValidation;
    [SerializeField] private TextMeshProUGUI _usernameValidation;
    [SerializeField] private TextMeshProUGUI _passwordValidation;
    [SerializeField] private GameObject _privacyPolicyView;
    [SerializeField] private GameObject _termsAndConditionsView;
    [SerializeField] private Button _privacyPolicyOpenerButton;
    [SerializeField] private Button _termsAndConditionsOpenerButton;
    [SerializeField] private Button _registerViewOpenerButton;
    [SerializeField] private Button _forgotPasswordButton;
    [SerializeField] private Button _loginButton;

    private void Awake()
    {
        // Any edit in either field clears all three messages; the string argument is ignored.
        _usernameInput.onValueChanged.AddListener(HideVerificationFields);
        _passwordInput.onValueChanged.AddListener(HideVerificationFields);
        _privacyPolicyOpenerButton.onClick.AddListener(() =>
        {
            _privacyPolicyView.SetActive(true);
        });
        _termsAndConditionsOpenerButton.onClick.AddListener(() =>
        {
            _termsAndConditionsView.SetActive(true);
        });
        _registerViewOpenerButton.onClick.AddListener(() =>
        {
            AuthenticationManager.Instance.GoToRegistrationViewFromLoginView();
        });
        _forgotPasswordButton.onClick.AddListener(() =>
        {
            AuthenticationManager.Instance.GoToForgotPasswordViewFromLoginView();
        });
        _loginButton.onClick.AddListener(LoginButtonClickHandler);
    }
    private void OnEnable()
    {
        HideVerificationFields();
    }

    /// <summary>
    /// The optional parameter lets this match the onValueChanged string signature and still be
    /// called with no arguments from OnEnable.
    /// </summary>
    private void HideVerificationFields(string requiredParam = null)
    {
        _globalValidation.text = string.Empty;
        _usernameValidation.text = string.Empty;
        _passwordValidation.text = string.Empty;
    }

    private void Login()
    {
        // Each callback hides the loading popup first, whichever way the request ends.
        PopUpManager.Instance.ShowLoading();
        RequestManager.Login(_usernameInput.text, _passwordInput.text, loginResponse =>
        {
            PopUpManager.Instance.HideLoading();
            RuntimeData.MyProfileData.AuthData.Username = _usernameInput.text;
            RuntimeData.MyProfileData.AuthData.Password = _passwordInput.text;
            RuntimeData.MyProfileData.AuthData.Token = loginResponse.token;
            AuthenticationManager.Instance.Onauthentificated();
        }, (code, error) =>
        {
            PopUpManager.Instance.HideLoading();
            switch (code)
            {
                // Code 0 is treated as a network failure, and UNAUTHORIZED and
                // UNPROCESSABLE_ENTITY both show the same invalid-credentials text.
                case 0:
                    _globalValidation.text = AuthenticationManager.Instance.VALIDATION_NETWORK_ERROR;
                    break;
                case (int)ResponseCode.UNAUTHORIZED:
                    _globalValidation.text = AuthenticationManager.Instance.VALIDATION_INVALID_LOGIN_OR_PASSWORD;
                    break;
                case (int)ResponseCode.UNPROCESSABLE_ENTITY:
                    _globalValidation.text = AuthenticationManager.Instance.VALIDATION_INVALID_LOGIN_OR_PASSWORD;
                    break;
                default:
                    _globalValidation.text = AuthenticationManager.Instance.VALIDATION_SOMETHING_WENT_WRONG;
                    break;
            }
        });
    }

    public void LoginButtonClickHandler()
    {
        if (_usernameInput.text == string.Empty)
        {
            _usernameValidation.text = AuthenticationManager.Instance.VALIDATION_NOT_EMPTY;
        }
        if (_passwordInput.text == string.Empty)
        {
            _passwordValidation.text = AuthenticationManager.Instance.VALIDATION_NOT_EMPTY;
        }
        else if (_passwordInput.text.Length < Scriptables.Settings.Instance.PasswordMinLenght)
        {
            // A password shorter than the configured minimum is rejected locally with the same
            // text a server refusal gives; e.g. with a minimum of 8, "abc" never reaches the
            // server.
            _globalValidation.text = AuthenticationManager.Instance.VALIDATION_INVALID_LOGIN_OR_PASSWORD;
        }
        // Any non-empty label, including the global one set just above, stops the request.
        if (_globalValidation.text == string.Empty && _usernameValidation.text == string.Empty && _passwordValidation.text == string.Empty)
        {
            Login();
        }
    }
}

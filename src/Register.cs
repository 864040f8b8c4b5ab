/*
 * Runs sign-up. The register handler validates the fields and the terms toggle, then asks the
 * server through RequestManager for a verification code. On success the token goes to
 * AuthenticationManager, this view hides and the verification view opens with the entered
 * credentials. When verification completes, the returned token and the credentials are stored in
 * RuntimeData and authentication finishes. Messages live in label text, cleared on enable and on
 * any edit, and a red toggle image marks unaccepted terms.
 */
using System;
using UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;

public class Register : MonoBehaviour
{
    [SerializeField] private SignUpVerificationViewController _verificator;
    [SerializeField] private TMP_InputField _usernameInput;
    [SerializeField] private TMP_InputField _passwordInput;
    [SerializeField] private TMP_InputField _confirmPasswordInput;
    [SerializeField] private TextMeshProUGUI _globalValidation;
    [SerializeField] private TextMeshProUGUI _usernameValidation;
    [SerializeField] private TextMeshProUGUI _passwordValidation;
    [SerializeField] private TextMeshProUGUI _confirmPasswordValidation;
    [SerializeField] private Toggle _termsAndConditionsToggle;
    [SerializeField] private Image _termsAndConditionsToggleImage;
    [SerializeField] private GameObject _termsAndConditionsView;
    [SerializeField] private Button _termsAndConditionsOpenerButton;
    [SerializeField] private Button _loginViewOpenerButton;
    [SerializeField] private Button _registerButton;

    private void Awake()
    {
        _usernameInput.onValueChanged.AddListener(HideVerificationFields);
        _passwordInput.onValueChanged.AddListener(HideVerificationFields);
        _confirmPasswordInput.onValueChanged.AddListener(HideVerificationFields);
        // Only turning the toggle on resets the image to white. Turning it off leaves the colour
        // unchanged until the next register attempt paints it red.
        _termsAndConditionsToggle.onValueChanged.AddListener(value =>
        {
            if (value)
            {
                ChangeTermsAndConditionToggleState(true);
            }
        });
        _termsAndConditionsOpenerButton.onClick.AddListener(() =>
        {
            _termsAndConditionsView.SetActive(true);
        });
        _loginViewOpenerButton.onClick.AddListener(() =>
        {
            AuthenticationManager.Instance.GoToLoginViewFromRegistrationView();
        });
        _registerButton.onClick.AddListener(RegisterButtonClickHandler);
    }
    private void OnEnable()
    {
        HideVerificationFields();
        // Enabling restores the white toggle image, so a red mark from an earlier attempt does not
        // persist.
        ChangeTermsAndConditionToggleState(true);
    }
    private void HideVerificationFields(string requiredParam = null)
    {
        _globalValidation.text = string.Empty;
        _usernameValidation.text = string.Empty;
        _passwordValidation.text = string.Empty;
        _confirmPasswordValidation.text = string.Empty;
    }
    private void ChangeTermsAndConditionToggleState(bool value)
    {
        if (value)
        {
            _termsAndConditionsToggleImage.color = Color.white;
        }
        else
        {
            _termsAndConditionsToggleImage.color = Color.red;
        }
    }
    private void OnRegisteredSuccessfully(ref string token)
    {
        RuntimeData.MyProfileData.AuthData.Username = _usernameInput.text;
        RuntimeData.MyProfileData.AuthData.Password = _passwordInput.text;
        RuntimeData.MyProfileData.AuthData.Token = token;
        AuthenticationManager.Instance.Onauthentificated();
    }

    private void CheckVerificationCode(string verificationToken)
    {
        AuthenticationManager.Instance.VerificationToken = verificationToken;
        this.gameObject.SetActive(false);
        // The first callback receives the token from verification and finishes registration, and
        // the second re-shows this view. The credentials are read from the fields at call time.
        _verificator.BuildForSignUpVerification(token => { OnRegisteredSuccessfully(ref token); }, () => { this.gameObject.SetActive(true); },
            _usernameInput.text, _passwordInput.text);
    }

    private void RequireVerificationCode()
    {
        PopUpManager.Instance.ShowLoading();
        RequestManager.RequireSignUpVerificationCode(_usernameInput.text, _passwordInput.text, response =>
        {
            Debug.Log("register success");
            CheckVerificationCode(response.Data.Token);
            PopUpManager.Instance.HideLoading();
        }, (code, error) =>
        {
            PopUpManager.Instance.HideLoading();
            // Any error text containing "assword" matches both "Password" and "password". It goes
            // to the password label and skips the code switch, so an UNPROCESSABLE_ENTITY error
            // about the password lands there rather than under the username.
            if (error?.Contains("assword") == true)
            {
                _passwordValidation.text = error;
                return;
            }
            switch (code)
            {
                case 0:
                    _globalValidation.text = AuthenticationManager.Instance.VALIDATION_NETWORK_ERROR;
                    break;
                case (int)ResponseCode.UNPROCESSABLE_ENTITY:
                    // Other UNPROCESSABLE_ENTITY errors are shown under the username, using the
                    // server's text as it stands.
                    _usernameValidation.text = error;
                    break;
                default:
                    _globalValidation.text = AuthenticationManager.Instance.VALIDATION_SOMETHING_WENT_WRONG;
                    break;
            }
        });
    }

    public void RegisterButtonClickHandler()
    {
        // An unaccepted terms toggle only recolours its image and sets no label text; the final
        // check reads the toggle directly.
        if (!_termsAndConditionsToggle.isOn)
        {
            ChangeTermsAndConditionToggleState(false);
        }
        if (_usernameInput.text == string.Empty)
        {
            _usernameValidation.text = AuthenticationManager.Instance.VALIDATION_NOT_EMPTY;
        }
        if (_passwordInput.text == string.Empty)
        {
            _passwordValidation.text = AuthenticationManager.Instance.VALIDATION_NOT_EMPTY;
        }
        if (_confirmPasswordInput.text == string.Empty)
        {
            _confirmPasswordValidation.text = AuthenticationManager.Instance.VALIDATION_NOT_EMPTY;
        }
        if (_passwordInput.text != string.Empty)
        {
            // Mismatch is checked before length, so one password problem is reported per click;
            // e.g. "abc" and "abd" report the mismatch, while "abc" twice with a minimum of 8
            // reports the length.
            if (_confirmPasswordInput.text != string.Empty && _confirmPasswordInput.text != _passwordInput.text)
            {
                _confirmPasswordValidation.text = AuthenticationManager.Instance.VALIDATION_PASSWORDS_NOT_MATCHING;
            }
            else if (_passwordInput.text.Length < Scriptables.Settings.Instance.PasswordMinLenght)
            {
                _passwordValidation.text = string.Format(AuthenticationManager.Instance.VALIDATION_PASSWORD_NOT_LONG_ENOUGH,
                    Scriptables.Settings.Instance.PasswordMinLenght);
            }
        }
        // The global label is not part of this check, so a message left from a failed request does
        // not block a retry.
        if (_termsAndConditionsToggle.isOn && _usernameValidation.text == string.Empty && _passwordValidation.text == string.Empty && _confirmPasswordValidation.text == string.Empty)
        {
            RequireVerificationCode();
        }
    }


}

/*
 * Exposes itself through a static Instance that switches between the login, registration,
 * forgot-password and change-password views, supplies the shared validation messages, and ends
 * authentication. Each GoTo method hides one view and shows another. A successful login or sign-up
 * calls Onauthentificated, while the skip buttons enter guest mode. Both exits release this object
 * through its AddressableReleaser.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SocialPlatforms.Impl;
using Utility;

public class AuthenticationManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the other views' handlers can only use it after this component has
    /// awoken.
    /// </summary>
    public static AuthenticationManager Instance { get; private set; }

    public readonly string VALIDATION_NOT_EMPTY = "Field cannot be empty.";
    /// <summary>
    /// Format string: callers fill {0} with Scriptables.Settings.Instance.PasswordMinLenght, so a
    /// minimum of 8 reads "at least 8 characters".
    /// </summary>
    public readonly string VALIDATION_PASSWORD_NOT_LONG_ENOUGH = "Password must have at least {0} characters";
    public readonly string VALIDATION_USERNAME_ALREADY_CONSIST = "The email or phone number you provided is already in use. Please enter a different email or phone number.";
    public readonly string VALIDATION_PASSWORDS_NOT_MATCHING = "Password and confirm password do not match.";
    public readonly string VALIDATION_NETWORK_ERROR = "No internet connection. Please check your network settings and try again.";
    public readonly string VALIDATION_SOMETHING_WENT_WRONG = "Something went wrong.";
    public readonly string VALIDATION_INVALID_LOGIN_OR_PASSWORD = "Invalid login or password.";
    public readonly string VALIDATION_INVALID_FORMAT = "Invalid phone number or email format.";
    public readonly string VALIDATION_INVALID_USERNAME = "Invalid phone number or email.";
    public readonly string VALIDATION_WRONG_PIN = "Incorrect pin entered.";

    [SerializeField] private Loginer _loginer;
    [SerializeField] private Register _register;
    [SerializeField] private GameObject m_ForgotPasswordView;
    [SerializeField] private GameObject _changePasswordView;

    [SerializeField] private Button _skipAuthenticationButton1;
    [SerializeField] private Button _skipAuthenticationButton2;
    [SerializeField] private TextMeshProUGUI _privacyPolicy;

    /// <summary>
    /// Written by the forgot-password and registration flows from the server's verification
    /// response, just before the verification view is opened.
    /// </summary>
    public string VerificationToken;

    private void Awake()
    {
        Instance = this;
        _skipAuthenticationButton1.onClick.AddListener(SkipAuthetification);
        _skipAuthenticationButton2.onClick.AddListener(SkipAuthetification);
    }

    public void GoToRegistrationViewFromLoginView()
    {
        _loginer.gameObject.SetActive(false);
        _register.gameObject.SetActive(true);
    }
    public void GoToLoginViewFromRegistrationView()
    {
        _register.gameObject.SetActive(false);
        _loginer.gameObject.SetActive(true);
    }
    public void GoToForgotPasswordViewFromLoginView()
    {
        _loginer.gameObject.SetActive(false);
        m_ForgotPasswordView.SetActive(true);
    }
    public void GoToLoginViewFromChangePasswordView()
    {
        _changePasswordView.SetActive(false);
        _loginer.gameObject.SetActive(true);
    }
    public void GoToLoginViewFromForgotPasswordView()
    {
        m_ForgotPasswordView.SetActive(false);
        _loginer.gameObject.SetActive(true);
    }
    /// <summary>
    /// The menu is shown and this object released before AppManager is notified and a "login"
    /// activity request is sent. Both callers store username, password and token in RuntimeData
    /// before calling.
    /// </summary>
    public void Onauthentificated()
    {
        UI.UIManager.Instance.ShowMenuItems();
        DestroyThisGameobject();
        AppManager.Instance.OnAuthenticated();
        RequestManager.ActivityRequest("login");
    }
    /// <summary>
    /// Guest entry repeats the menu and release steps but starts the guest timer instead of
    /// notifying authentication or sending an activity request.
    /// </summary>
    private void SkipAuthetification()
    {
        UI.UIManager.Instance.ShowMenuItems();
        AppManager.Instance.SetTimerForGuestMode();
        DestroyThisGameobject();
    }
    public void DestroyThisGameobject()
    {
        GetComponent<AddressableReleaser>().TryRelease(false);
    }
}

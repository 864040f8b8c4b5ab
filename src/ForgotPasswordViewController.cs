/*
 * Starts password recovery by posting the entered email or phone to the server. On success the
 * returned verification token is kept on AuthenticationManager and the verification view opens in
 * recovery mode. When verification succeeds, its token becomes the auth token and the
 * change-password view is shown; going back re-shows this view. Failures map the response code to
 * a network, invalid-username or generic message.
 */
using Data.Response;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ForgotPasswordViewController : MonoBehaviour
{
    [SerializeField] private TMP_InputField m_Username;
    [SerializeField] private TextMeshProUGUI m_UsernameValidation;
    [SerializeField] private TextMeshProUGUI m_GlobalValidation;
    [SerializeField] private GameObject m_InputDisabler;
    [SerializeField] private SignUpVerificationViewController m_Verificator;
    [SerializeField] private ChangePasswordViewController m_NewPasswordViewController;
    [SerializeField] private Button _loginButton;

    private void Awake()
    {
        _loginButton.onClick.AddListener(() =>
        {
            AuthenticationManager.Instance.GoToLoginViewFromForgotPasswordView();
        });
    }
    /// <summary>
    /// Clearing on each enable means a return from the verification view starts with an empty field
    /// and no messages.
    /// </summary>
    private void OnEnable()
    {
        m_Username.text = string.Empty;
        m_UsernameValidation.text = string.Empty;
        m_GlobalValidation.text = string.Empty;
        m_UsernameValidation.gameObject.SetActive(false);
        m_GlobalValidation.gameObject.SetActive(false);
    }
    public void UsernameInputFieldOnValueChanged()
    {
        m_GlobalValidation.gameObject.SetActive(false);
        m_UsernameValidation.gameObject.SetActive(false);
    }
    public void ContinueButtonClickHandler()
    {
        // Only emptiness is checked locally; a malformed username comes back from the server as
        // UNPROCESSABLE_ENTITY.
        if (m_Username.text == string.Empty)
        {
            m_UsernameValidation.text = AuthenticationManager.Instance.VALIDATION_NOT_EMPTY;
            m_UsernameValidation.gameObject.SetActive(true);
            return;
        }
        StartCoroutine(RequireVerificationCode());

    }

    IEnumerator RequireVerificationCode()
    {

        var form = new WWWForm();
        form.AddField("email_or_phone", m_Username.text);
        
        using UnityWebRequest request = UnityWebRequest.Post(Hosts.Map("https://api.app-backend.example/api/auth/password/forgot"), form);

        m_InputDisabler.SetActive(true);
        yield return request.SendWebRequest();
        m_InputDisabler.SetActive(false);

        if (request.result != UnityWebRequest.Result.Success)
        {
            Debug.Log(request.responseCode);
            switch (request.responseCode)
            {
                // Code 0 means no HTTP response was received, so it is reported as a network
                // problem.
                case 0:

                    m_GlobalValidation.text = AuthenticationManager.Instance.VALIDATION_NETWORK_ERROR;
                    m_GlobalValidation.gameObject.SetActive(true);
                    break;
             
                case (long)ResponseCode.UNPROCESSABLE_ENTITY:
                    m_GlobalValidation.text = AuthenticationManager.Instance.VALIDATION_INVALID_USERNAME;
                    m_GlobalValidation.gameObject.SetActive(true);
                    break;
                default:
                    m_GlobalValidation.text = AuthenticationManager.Instance.VALIDATION_SOMETHING_WENT_WRONG;
                    m_GlobalValidation.gameObject.SetActive(true);
                    break;
            }
        }
        else
        {
            // The body must deserialize to an AuthVerification whose Data.Token is set. The
            // username is also kept in RuntimeData for later steps.
            AuthVerification verificationResponse = JsonConvert.DeserializeObject<AuthVerification>(request.downloadHandler.text);
            RuntimeData.MyProfileData.AuthData.Username = m_Username.text;
            AuthenticationManager.Instance.VerificationToken = verificationResponse.Data.Token;
            this.gameObject.SetActive(false);
            // The first callback stores the verified token as the auth token that
            // ChangePasswordViewController sends as its Bearer header, then opens that view. The
            // second re-enables this view.
            m_Verificator.BuildPasswordRecoveryVerification(token => {
                RuntimeData.MyProfileData.AuthData.Token = token;
                m_NewPasswordViewController.gameObject.SetActive(true);
            }, () => { this.gameObject.SetActive(true); });
        }

    }
}

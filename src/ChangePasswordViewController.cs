/*
 * Lets a user who passed password-recovery verification set a new password. The confirm handler
 * validates both fields and shows per-field labels. Only when neither label is visible does it
 * store the password in RuntimeData and post it with the confirmation, authorised by the token the
 * recovery flow placed in RuntimeData. Success returns to the login view, and failure shows a
 * network or generic message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Networking;

public class ChangePasswordViewController : MonoBehaviour
{
    [SerializeField] private TMP_InputField m_PasswordField;
    [SerializeField] private TMP_InputField m_ConfirmPasswordField;
    [SerializeField] private TextMeshProUGUI m_PasswordValidation;
    [SerializeField] private TextMeshProUGUI m_ConfirmPasswordValidation;
    [SerializeField] private TextMeshProUGUI m_GlobalValidation;
    [SerializeField] private GameObject m_InputDisabler;
    [SerializeField] private AuthenticationManager m_AuthManager;

    private readonly string m_AuthTokenKey = "AuthToken";


    /// <summary>
    /// Each time the view is shown, both fields are cleared and every message is hidden, so nothing
    /// from an earlier visit carries over.
    /// </summary>
    private void OnEnable()
    {
        m_PasswordField.text = string.Empty;
        m_ConfirmPasswordField.text = string.Empty;
        HideVerificationFields();
    }

    public void OnValueChanged()
    {
        HideVerificationFields();
    }
    /// <summary>
    /// Results are read back from the labels' active state, so a label still visible from an
    /// earlier attempt also blocks submission until OnValueChanged or OnEnable hides it.
    /// </summary>
    public void ConfirmButtonClickHandler()
    {
        Debug.Log("confirm butoo clicked");
        if(m_PasswordField.text == string.Empty)
        {
            m_PasswordValidation.text =AuthenticationManager.Instance. VALIDATION_NOT_EMPTY;
            m_PasswordValidation.gameObject.SetActive(true);
        }
        if (m_ConfirmPasswordField.text == string.Empty)
        {
            m_ConfirmPasswordValidation.text = AuthenticationManager.Instance.VALIDATION_NOT_EMPTY;
            m_ConfirmPasswordValidation.gameObject.SetActive(true);
        }
        if(m_PasswordField.text != string.Empty)
        {
            // Mismatch is checked before length, so one password problem is reported at a time;
            // e.g. "abc" and "abd" report the mismatch, while "abc" twice with a minimum of 8
            // reports the length.
            if(m_ConfirmPasswordField.text != string.Empty && m_ConfirmPasswordField.text != m_PasswordField.text)
            {
                m_ConfirmPasswordValidation.text = AuthenticationManager.Instance.VALIDATION_PASSWORDS_NOT_MATCHING;
                m_ConfirmPasswordValidation.gameObject.SetActive(true);
            }else if(m_PasswordField.text.Length < Scriptables.Settings.Instance.PasswordMinLenght)
            {
                m_PasswordValidation.text = string.Format(AuthenticationManager.Instance.VALIDATION_PASSWORD_NOT_LONG_ENOUGH,
                    Scriptables.Settings.Instance.PasswordMinLenght);
                m_PasswordValidation.gameObject.SetActive(true);
            }
        }
        if(!m_PasswordValidation.gameObject.activeSelf && !m_ConfirmPasswordValidation.gameObject.activeSelf)
        {
            ChangePassword();
        }
    }

    private void HideVerificationFields()
    {
        m_GlobalValidation.gameObject.SetActive(false);
        m_PasswordValidation.gameObject.SetActive(false);
        m_ConfirmPasswordValidation.gameObject.SetActive(false);
    }

    private void ChangePassword()
    {
        Debug.Log("change password");
        // SendPasswordUpdate posts this stored value, so the assignment must come before the
        // coroutine starts.
        RuntimeData.MyProfileData.AuthData.Password = m_PasswordField.text;
        StartCoroutine(SendPasswordUpdate());
    }
    IEnumerator SendPasswordUpdate()
    {

        var form = new WWWForm();
        form.AddField("password", RuntimeData.MyProfileData.AuthData.Password);
        form.AddField("password_confirmation", m_ConfirmPasswordField.text);
        using var request = UnityWebRequest.Post(Hosts.Map("https://api.app-backend.example/api/auth/password/update"), form);
        request.SetRequestHeader("Authorization", "Bearer " + RuntimeData.MyProfileData.AuthData.Token);

        request.SetRequestHeader("Accept", "application/json");

        // The disabler is active only while the request is in flight and is switched off again
        // whatever the result.
        m_InputDisabler.SetActive(true);
        yield return request.SendWebRequest();
        m_InputDisabler.SetActive(false);

        if (request.result == UnityWebRequest.Result.Success)
        {
            this.gameObject.SetActive(false);
            m_AuthManager.GoToLoginViewFromChangePasswordView();
        }
        else
        {
            Debug.Log(request.downloadHandler.text);
            // UnityWebRequest leaves responseCode at 0 when no HTTP response arrived, which is
            // shown as a connectivity problem; any server error status gets the generic message.
            if(request.responseCode == 0)
            {
                m_GlobalValidation.text = AuthenticationManager.Instance.VALIDATION_NETWORK_ERROR;
                m_GlobalValidation.gameObject.SetActive(true);
            }
            else
            {
                m_GlobalValidation.text = AuthenticationManager.Instance.VALIDATION_SOMETHING_WENT_WRONG;
                m_GlobalValidation.gameObject.SetActive(true);
            }
        }
    }

}

/*
 * Collects a password and asks RequestManager to delete the account, clearing the validation text
 * whenever the input changes. Success raises onSucces, while a failure shows an error pop-up whose
 * retry action reruns the same attempt. Cancel hides the panel and resets its fields.
 */
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AccountDeleter : MonoBehaviour
{
    [SerializeField] private Button _okBtn;
    [SerializeField] private Button _cancelBtn;
    [SerializeField] private TMP_InputField _passwordInput;
    [SerializeField] private TextMeshProUGUI _validation;

    [HideInInspector] public UnityEvent onSucces;

    private void Awake()
    {
        _okBtn.onClick    .AddListener(TryDeleteAccount);
        _cancelBtn.onClick.AddListener(Cancel);
        _passwordInput.onValueChanged.AddListener(OnPasswordValueChanged);
    }

    private void OnPasswordValueChanged(string text)
    {
        _validation.text = string.Empty;
    }

    private void TryDeleteAccount()
    {
        // An empty password is stopped here with a message, so no request is sent.
        if (string.IsNullOrEmpty(_passwordInput.text))
        {
            _validation.text = "Passford cannot be empty";
            return;
        }

        RequestManager.DeleteAccount(_passwordInput.text, 
        response =>
        {
            onSucces.Invoke();
        },
        (code, message) => 
        {
            // Passing TryDeleteAccount as the retry action resends with whatever password is in
            // the field at that moment.
            PopUpManager.Instance.ShowErrorPopUp(message, TryDeleteAccount, null);
        });
    }

    private void Cancel()
    {
        gameObject.SetActive(false);
        _passwordInput.text = string.Empty;
        _validation.text = string.Empty;
        // Listeners added by callers are dropped on cancel, so whoever opens the panel again must
        // subscribe again.
        onSucces.RemoveAllListeners();
    }
}

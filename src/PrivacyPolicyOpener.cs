/*
 * Turns tagged links in its TextMeshPro text into taps that open the privacy policy or the terms
 * panel. Mouse and touch presses are polled through the Input System each frame. The whole object
 * hides itself once the user is signed in, either at Start when a token already exists or later
 * through AppManager.OnAuthentificated.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Interactions;

public class PrivacyPolicyOpener : MonoBehaviour
{
    [SerializeField] private GameObject _privacyPolicy;
    [SerializeField] private GameObject _termsAndConditions;

    private TextMeshProUGUI textMeshPro;
    private Camera          mainCamera;


    private void Awake()
    {
        // Subscribing in Awake, with removal in OnDestroy, keeps the handler attached even while
        // the object is inactive.
        AppManager.OnAuthentificated += OnAuthentificated;
    }

    private void Start()
    {
        textMeshPro = GetComponent<TextMeshProUGUI>();
        // Camera.main is cached once, and FindIntersectingLink uses it to map screen points onto
        // the text.
        mainCamera  = Camera.main;

        if(!string.IsNullOrEmpty(RuntimeData.MyProfileData.AuthData?.Token))
        {
            gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        AppManager.OnAuthentificated -= OnAuthentificated;
    }

    private void OnAuthentificated()
    {
        gameObject.SetActive(false);
    }

    private void Update()
    {
        // A mouse press takes priority, and touch is checked only when no mouse press happened
        // this frame.
        if (Mouse.current != null && Mouse.current.leftButton.wasPressedThisFrame)
        {
            Vector2 mousePosition = Mouse.current.position.ReadValue();
            CheckTextClick(mousePosition);
        }
        else if (Touchscreen.current != null && Touchscreen.current.primaryTouch.press.wasPressedThisFrame)
        {
            Vector2 touchPosition = Touchscreen.current.primaryTouch.position.ReadValue();
            CheckTextClick(touchPosition);
        }
    }

    private void CheckTextClick(Vector2 position)
    {
        // Returns -1 when the point hits no link, and otherwise the index of the hit link in
        // linkInfo.
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(textMeshPro, position, mainCamera);
        if (linkIndex != -1)
        {
            TMP_LinkInfo linkInfo = textMeshPro.textInfo.linkInfo[linkIndex];
            string linkID = linkInfo.GetLinkID();
            // The IDs match link tags in the text, such as <link="privacy">, and any other ID is
            // ignored.
            switch (linkID)
            {
                case "privacy":
                    _privacyPolicy.SetActive(true);
                    break;
                case "terms":
                    _termsAndConditions.SetActive(true);
                    break;
                default:
                    break;
            }
        }
    }
}

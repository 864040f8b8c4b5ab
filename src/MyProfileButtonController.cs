/*
 * Shows either the signed-in or the signed-out profile button, deciding by whether a stored auth
 * token exists. It listens to AppManager events only while enabled. It re-checks on every enable
 * so that changes made while it was disabled are picked up.
 */
using UI;
using UnityEngine;

public class MyProfileButtonController : MonoBehaviour
{
    [SerializeField] private GameObject _authentificatedButton;
    [SerializeField] private GameObject _notAuthentificatedButton;
    [SerializeField] private ProfileMainMediaViewer _profileMainMediaViewer;

    private void OnEnable()
    {
        AppManager.OnAuthentificated += SetButtonAuthentificated;
        AppManager.OnMyProfileDataUpdated += Check;
        Check();
    }

    private void OnDisable()
    {
        AppManager.OnAuthentificated -= SetButtonAuthentificated;
        AppManager.OnMyProfileDataUpdated -= Check;
    }

    private void Check()
    {
        // Null-conditional access treats missing profile data or auth data the same as an empty
        // token.
        if (string.IsNullOrEmpty(RuntimeData.MyProfileData?.AuthData?.Token))
        {
            SetButtonNotAuthentificated();
        }
        else
        {
            SetButtonAuthentificated();
        }
    }

    /// <summary>
    /// The authenticated event switches straight to this state without checking the token. Either
    /// button may be left unassigned here, and the main media viewer is refreshed only when the
    /// signed-in button exists.
    /// </summary>
    private void SetButtonAuthentificated()
    {
        if(_authentificatedButton != null)
        {
            _authentificatedButton.SetActive(true);
            _profileMainMediaViewer.Initialize(RuntimeData.MyProfileData.mainMedia);
        }

        if(_notAuthentificatedButton != null)
        {
            _notAuthentificatedButton.SetActive(false);
        }
    }

    private void SetButtonNotAuthentificated()
    {
        // Both buttons must be assigned for this path.
        _authentificatedButton.SetActive(false);
        _notAuthentificatedButton.SetActive(true);
    }
}

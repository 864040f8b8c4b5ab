/*
 * Shows another user's profile, chosen by RuntimeData.CurrentUserId. Awake shows the loader and
 * requests that user's general data. On success the data is stored in
 * RuntimeData.CurrentProfileData, and the first view and ads controller are prepared. On failure
 * an error pop-up offers a retry or closes the screen.
 */
using UnityEngine;
using Utility;
using UI;

public class OtherProfileManager : MonoBehaviour, IPreparable
{
    [SerializeField] private OtherProfileFirstViewController _firstView;

    [SerializeField] private ProfilePersonalAlbomsView _albomsView;
    [SerializeField] private OtherProfileAdsViewsController _adsViewsController;

    
    [SerializeField] private GameObject _loader;

    public static OtherProfileManager Instance { get; private set; }
    private void Awake()
    {
        Instance = this;
        
        GetProfileData();
    }

    private void GetProfileData()
    {
        ShowLoadinng();

        RequestManager.GetUserProfileGeneralData(RuntimeData.CurrentUserId, userData =>
        {
            HideLoadinng();

            Debug.Log("success");
            RuntimeData.CurrentProfileData = userData;
            Prepare();
        }, (code, error) =>
        {
            // The retry runs GetProfileData again, which shows the loader again; the other choice
            // closes the screen.
            PopUpManager.Instance.ShowRequestErrorPopUp(code, "Error to get user data", GetProfileData, DestroyThisGameobject);
        });
    }

    public void Prepare()
    {
        _firstView.Prepare();
        _firstView.SetState();

        _adsViewsController.Initialize();
    }
    private void OnProfileMainMediaSeted()
    {

    }
    public void FirstPageBackButtonClickHandler()
    {
        SaveChangesAndQuit();
    }
    private void SaveChangesAndQuit()
    {
        DestroyThisGameobject();
    }
    private void DestroyThisGameobject()
    {
        // The current profile and id are cleared before the release, so the next profile opened
        // starts without stale data; the id is reset to 0.
        RuntimeData.CurrentProfileData = null;
        RuntimeData.CurrentUserId = 0;
        GetComponent<AddressableReleaser>().TryRelease(true);
    }
    public void ShowLoadinng()
    {
        _loader.SetActive(true);
    }
    public void HideLoadinng()
    {
        _loader.SetActive(false);
    }
}

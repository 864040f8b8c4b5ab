/*
 * Runs the user's own profile screen. Awake keeps the menu hidden, shows the loader and requests
 * the profile data through AppManager; only when that returns is the first view shown and
 * prepared. Creating an album checks a limit, swaps the first view for the album maker and stores
 * the result. While the screen is enabled, profile selections from listed profiles are forwarded
 * to AppManager. Closing clears the menu flag before releasing the instance.
 */
using UnityEngine;
using Utility;

public class MyProfileManager : MonoBehaviour, IPreparable
{
    [SerializeField] private MyProfileFirstViewController _firstView;
    [SerializeField] private PersonalPostMaker _albomMaker;
    [SerializeField] private UI.ProfilePersonalAlbomsView _albomsView;
    [SerializeField] private GameObject _readvertiseView;
    [SerializeField] private GameObject _loader;

    public static MyProfileManager Instance { get; private set; }
    private void Awake()
    {
        Instance = this;
        // Depends on MenuManager having awoken first, since it uses MenuManager.Instance.
        MenuManager.Instance.keepInvisible = true;

        GetProfileData();
    }
    private void GetProfileData()
    {
        ShowLoadinng();

        AppManager.Instance.LoadMyProfileData(() =>
        {
            HideLoadinng();

            _firstView.gameObject.SetActive(true);
            Prepare();
        });
    }

    private void OnEnable()
    {
        // Subscriptions are removed in OnDisable, so a disabled or released screen no longer opens
        // profiles.
        UI.ProfileShortDataViewer.OnSelected += OpenProfile;
        UI.BlockedProfileViewer.OnSelected += OpenProfile;
    }
    private void OnDisable()
    {
        UI.ProfileShortDataViewer.OnSelected -= OpenProfile;
        UI.BlockedProfileViewer.OnSelected -= OpenProfile;
    }

    public void Prepare()
    {
        _firstView.Prepare();
        _firstView.SetState();
    }

    public void ShowReadvertiseView()
    {
        _readvertiseView.SetActive(true);
    }
    private void OnProfileMainMediaSeted()
    {

    }
    public void CreateAlbomButtonClickHandler()
    {
        // The comparison is >=, so with a maximum of 5, a fifth album is allowed and a sixth shows
        // the limit pop-up.
        if (RuntimeData.MyProfileData.personalAlboms.Count >= Scriptables.Settings.Instance.PersonalAlbomsMaxCount)
        {
            UI.PopUpManager.Instance.ShowOneButtonPopUp(
                string.Format(Scriptables.Messages.Instance.PersonalAlbomsLimitFormat, Scriptables.Settings.Instance.PersonalAlbomsMaxCount), 
                "Ok", 
                null);

            return;
        }

        CreateNewAlbom();
    }
    public void FirstPageBackButtonClickHandler()
    {
        SaveChangesAndQuit();
    }
    private void CreateNewAlbom()
    {
        _firstView.gameObject.SetActive(false);
        _albomMaker.gameObject.SetActive(true);

        _albomMaker.CreateNewAlbom(OnNewPersoanalAlbomCreated);
    }
    private void OnNewPersoanalAlbomCreated(Data.MyPersonalAlbomData albomData)
    {
        _firstView.gameObject.SetActive(true);

        // A null result leaves the data unchanged, but the first view is shown again either way.
        if (albomData == null)
            return;

        // The runtime list and the albums view are updated together to stay in step.
        RuntimeData.MyProfileData.personalAlboms.Add(albomData);
        _albomsView.AddAlbom(albomData);
    }
    private void OpenProfile(Data.ProfileShortData profileShortData, RectTransform buttonRectTf)
    {
        AppManager.Instance.OpenProfile(profileShortData, buttonRectTf);
    }
    private void SaveChangesAndQuit()
    {
        DestroyThisGameobject();
    }
    private void DestroyThisGameobject()
    {
        // Must come before TryRelease, because the release handler calls TryShowMenuItems, which
        // returns early while the flag is set.
        MenuManager.Instance.keepInvisible = false;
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

/*
 * Runs the profile settings screen. Buttons open subviews. Account deletion goes through a
 * confirmation pop-up and logs out on success, while logging out releases the enclosing
 * addressable first. The location section fills country, region and city from the runtime profile,
 * requesting the location first if none is stored. Choices cascade: a new country clears region
 * and city, and a new region clears city. The isInitial flag separates displaying stored values
 * from a user's choice, and only a choice writes to the runtime data.
 */
using Scriptables;
using UnityEngine;
using UnityEngine.UI;
using UI;

public class MyProfileSettingsManager : MonoBehaviour
{
    [SerializeField] private Countries _countries;
    [SerializeField] private GameObject _reportView;
    [SerializeField] private GameObject _privacyPolicyView;
    [SerializeField] private GameObject _changePasswordView;
    [SerializeField] private GameObject _blockedUsersView;
    [SerializeField] private AccountDeleter _accountDeleter;

    [Header("Location")]
    [SerializeField] private Utility.UI.ActivityChangerColorTextOriented _countryField;
    [SerializeField] private Utility.UI.ActivityChangerColorTextOriented _regionField;
    [SerializeField] private Utility.UI.ActivityChangerColorTextOriented _cityField;

    [SerializeField] private Button _countryButton;
    [SerializeField] private Button _regionButton;
    [SerializeField] private Button _cityButton;
    [SerializeField] private Image _countryFlagImage;
    [SerializeField] private RectTransform _countryTextField;

    [SerializeField] private CountriesSearchingView _countriesSearchView;
    [SerializeField] private TextFieldsSearchingView _regionsSearchView;
    [SerializeField] private TextFieldsSearchingView _citiesSearchView;
    [Header("Buttons")]
    [SerializeField] private Button _changePasswordButton;
    [SerializeField] private Button _deleteAccountButton;
    [SerializeField] private Button _logOutButton;
    [SerializeField] private Button _helpButton;
    [SerializeField] private Button _privacyPolicy;
    [SerializeField] private Button _blockedUsers;

    private void Awake()
    {
        InitializeLocationFields();

        _changePasswordButton.onClick.AddListener(ChangePasswordButtonClickHandler);
        _deleteAccountButton.onClick.AddListener(DeleteAccountButtonClickHandler);
        _logOutButton.onClick.AddListener(LogOutButtonClickHandler);
        _helpButton.onClick.AddListener(HelpButtonClickhandler);
        _privacyPolicy.onClick.AddListener(PrivacyPolicyButtonClickhandler);
        _blockedUsers.onClick.AddListener(BlockedUsersClickhandler);
    }

    private void ChangePasswordButtonClickHandler()
    {
        _changePasswordView.SetActive(true);
    }
    private void DeleteAccountButtonClickHandler()
    {
        PopUpManager.Instance.ShowConfirmationPopUp(() =>
        {
            _accountDeleter.gameObject.SetActive(true);
            // Removing before adding keeps LogOut registered only once when the confirmation is
            // accepted repeatedly.
            _accountDeleter.onSucces.RemoveListener(AppManager.Instance.LogOut);
            _accountDeleter.onSucces.AddListener(AppManager.Instance.LogOut);

        }, Messages.Instance.DeleteAccountConfirmation);


    }
    private void LogOutButtonClickHandler()
    {
        PopUpManager.Instance.ShowLogOutConfirmPopUp(() =>
        {
            // GetComponentInParent finds the releaser on this object or an ancestor; it is
            // released before the logout runs.
            GetComponentInParent<Utility.AddressableReleaser>().Release();
            AppManager.Instance.LogOut();
        });
    }
    private void HelpButtonClickhandler()
    {
        _reportView.SetActive(true);
    }
    private void PrivacyPolicyButtonClickhandler()
    {
        _privacyPolicyView.SetActive(true);
    }
    private void BlockedUsersClickhandler()
    {
        _blockedUsersView.SetActive(true);
    }

    #region Location
    private void InitializeLocationFields()
    {
        // Until the request returns, the fields keep their initial look. The failure callback is
        // null, so a failed request leaves them unset. The button and search-view subscriptions
        // below happen immediately either way.
        if (RuntimeData.MyProfileData.Location == null)
            RequestManager.GetLocation(locationData =>
            {
                RuntimeData.MyProfileData.Location = locationData;
                SetLocationFields();

            }, null);
        else
            SetLocationFields();

        _countryButton.onClick.AddListener(CountryButtonClickHandler);
        _regionButton.onClick.AddListener(RegionButtonClickHandler);
        _cityButton.onClick.AddListener(CityButtonClickHandler);

        _countriesSearchView.OnItemChoosed += OnCountryChoosed;
        _regionsSearchView.OnItemChoosed += OnRegionChoosed;
        _citiesSearchView.OnItemChoosed += OnCityChoosed;
    }

    private void SetLocationFields()
    {
        var location = RuntimeData.MyProfileData.Location;

        // An empty or null country name falls back to the name looked up from the iso code.
        var country = string.IsNullOrEmpty(location.country)
            ? _countries.GetCountryName(location.iso)
            : location.country;

        // With isInitial true, the stored values are only displayed, and region and city are not
        // cleared.
        SetCountry(country, location.iso, true);
        SetRegion(location.region, true);
        SetCity(location.city, true);
    }

    private void SetCountry(string country, string iso, bool isInitial)
    {
        // A choice made while no location is known (its request failed) starts a new one.
        if (!isInitial)
            RuntimeData.MyProfileData.Location ??= new Data.LocationData();
        // Choosing a country with the current iso code changes nothing, and region and city are
        // kept.
        if(!isInitial && iso == RuntimeData.MyProfileData.Location.iso)
            return;

        _countryField.SetActiveFirsTextItemAndAllColorItems(country);
        _countryFlagImage.sprite = _countries.GetCountryFlag(iso);

        _countryFlagImage.gameObject.SetActive(true);
        // Moves the text's left edge 108 units to the right, next to the now visible flag.
        _countryTextField.offsetMin = new Vector2(108, 0);

        if(!isInitial)
        {
            RuntimeData.MyProfileData.Location.country = country;
            RuntimeData.MyProfileData.Location.iso = iso;

            // A new country clears region and city. The city button then stays blocked until a
            // region is chosen again.
            RuntimeData.MyProfileData.Location.region = string.Empty;
            RuntimeData.MyProfileData.Location.city = string.Empty;

            _regionField.SetInactive();
            _cityField.SetInactive();
        }
    }

    private void SetRegion(string region, bool isInitial)
    {
        // An empty region leaves the field as it is, for example inactive after a country change.
        if (string.IsNullOrEmpty(region))
            return;

        // Choosing the current region again keeps the chosen city.
        if (!isInitial && region == RuntimeData.MyProfileData.Location.region)
            return;

        _regionField.SetActiveFirsTextItemAndAllColorItems(region);

        if(!isInitial)
        {
            RuntimeData.MyProfileData.Location.region = region;

            // A new region clears the city.
            RuntimeData.MyProfileData.Location.city = string.Empty;
            _cityField.SetInactive();
        }
    }

    private void SetCity(string city, bool isInitial)
    {
        if (string.IsNullOrEmpty(city))
            return;

        if (!isInitial && city == RuntimeData.MyProfileData.Location.city)
            return;

        _cityField.SetActiveFirsTextItemAndAllColorItems(city);

        // The city is the last level, so nothing else is cleared.
        if (!isInitial)
            RuntimeData.MyProfileData.Location.city = city;
    }

    private void OnCountryChoosed(string country, string iso)
    {
        SetCountry(country, iso, false);
    }
    private void OnRegionChoosed(string region)
    {
        SetRegion(region, false);
    }
    private void OnCityChoosed(string city)
    {
        SetCity(city, false);
    }

    private void CountryButtonClickHandler()
    {
        _countriesSearchView.gameObject.SetActive(true);
    }
    private void RegionButtonClickHandler()
    {
        // The null-conditional covers a location that has not been loaded yet; regions need a
        // country iso code first.
        if (string.IsNullOrEmpty(RuntimeData.MyProfileData.Location?.iso))
            return;

        _regionsSearchView.gameObject.SetActive(true);
    }
    private void CityButtonClickHandler()
    {
        // Cities need a region first, so this stays blocked after a country change until a region
        // is chosen.
        if (string.IsNullOrEmpty(RuntimeData.MyProfileData.Location?.region))
            return;
       
        _citiesSearchView.gameObject.SetActive(true);
    }
    #endregion
}

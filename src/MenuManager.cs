/*
 * Runs the main menu. Each button loads a view through the injected AssetsSpawner under the
 * canvas, hides the menu items once the instance exists, and sets the instance's
 * AddressableReleaser so that releasing it shows the menu again and can collapse the view back
 * toward the point it opened from. Showing and hiding the menu also notify SticksManager and
 * WorldManager and raise static events. The keepInvisible flag lets an open view keep the menu
 * hidden. A failed load shows an error pop-up whose retry runs the same load again.
 */
using UnityEngine;
using UI;
using Zenject;
using UnityEngine.UI;
using System;
using Utility;

public class MenuManager : MonoBehaviour
{
    [SerializeField] private Canvas _canvas;
    [SerializeField] private GameObject _menuItems;
    [SerializeField] private Button _myProfileButton;
    [SerializeField] private Button _loginButton;
    [SerializeField] private Button _otherProfileButton;
    [SerializeField] private Button _adMakerButton;

    /// <summary>
    /// While true, TryShowMenuItems does nothing, so a released view cannot bring the menu back;
    /// MyProfileManager sets it in Awake and clears it before releasing itself.
    /// </summary>
    [HideInInspector] public bool keepInvisible = false;

    [Inject] private AssetsSpawner _assetsSpawner;

    /// <summary>
    /// Assigned in Awake, so it is null until this component has awoken.
    /// </summary>
    public static MenuManager Instance { get; private set; }

    /// <summary>
    /// Raised last in TryShowMenuItems, after the other managers are notified, and not raised when
    /// keepInvisible blocks the show.
    /// </summary>
    public static event Action OnReturnedToMainPage;
    public static event Action OnLeavedFromMainPage;

    private void Awake()
    {
        Instance = this;

        _myProfileButton.onClick.AddListener(LoadAndOpenMyProfilePage);
        // A lambda is needed because a method whose only parameter is optional cannot be used as a
        // parameterless listener; the profile button instead uses the parameterless overload.
        _otherProfileButton.onClick.AddListener(() => LoadAndOpenOtherProfilePage());
        _adMakerButton.onClick.AddListener(LoadAndOpenAdvertisementMakerPage);
        _loginButton.onClick.AddListener(OpenLoginView);
    }

    public void TryShowMenuItems()
    {
        if (keepInvisible)
            return;

        _menuItems.SetActive(true);
        SticksManager.Instance.OnOtherGUIInvisibled();
        WorldManager.Instance.ComeBackToMainPage();

        OnReturnedToMainPage?.Invoke();
    }
    public void HideMenuItems()
    {
        _menuItems.SetActive(false);
        SticksManager.Instance.OnOtherGUIVisibled();
        // Media sound is muted here, and TryShowMenuItems does not turn it back on.
        MediaManager.Instance.SetMediasSound(false);
        WorldManager.Instance.GoOutFromMainPage();

        OnLeavedFromMainPage?.Invoke();
    }
    public void LoadAndOpenAdvertisementMakerPage()
    {
        // When there is no token, a login pop-up has already been shown and nothing is loaded.
        bool isAuth = CheckAuthenticationOnButtonClick("You must be logged in to post an ad");
        if (!isAuth)
            return;

        // The menu is hidden only inside the success callback, so it stays visible when loading
        // fails.
        _assetsSpawner.GetAdvertisementMaker(_canvas.transform, (instance) =>
        {
            HideMenuItems();
            var view = instance.GetComponent<RectTransform>();

            var posReference = _adMakerButton.gameObject.GetComponent<RectTransform>();
            // Computed once and captured by the release closure as the point the view collapses
            // toward.
            var buttonLocalPos = posReference.CentrePos(true);

            var releaser = instance.GetComponent<AddressableReleaser>();

            // Assignment replaces any earlier handler. The menu is shown before the close
            // animation starts; without the animation the callback runs at once.
            releaser.OnReleaseNeed = (_, withAnim, callback) =>
            {
                TryShowMenuItems();

                if (withAnim)
                    ViewAnimator.CloseViewWithCollapsibleAnim(view, buttonLocalPos, callback);
                else
                    callback?.Invoke();
            };
        }, (debugName, exception) => 
        {
            // The retry re-runs the whole method, including the login check.
            AssetLoadinErrorHandler(debugName, exception, LoadAndOpenAdvertisementMakerPage);
        });
    }
    public void LoadAndOpenMyProfilePage()
    {
        // Passing null makes the collapse target fall back to the centre of the profile button's
        // parent.
        LoadAndOpenMyProfilePage(null);
    }
    public void LoadAndOpenMyProfilePage(RectTransform openerButton = null)
    {
        _assetsSpawner.GetMyProfile(_canvas.transform, (instance) =>
        {
            HideMenuItems();
            var view = instance.GetComponent<RectTransform>();

            // The parent of the button is used here, while the other pages use the button itself.
            var posReference = _myProfileButton.transform.parent as RectTransform;
            // An opener passed in from elsewhere takes priority over the menu button as the
            // collapse target.
            var buttonLocalPos = openerButton != null
                ? openerButton.CentrePos(true)
                : posReference.CentrePos();

            var releaser = instance.GetComponent<AddressableReleaser>();

            releaser.OnReleaseNeed = (_, withAnim, callback) =>
            {
                TryShowMenuItems();

                if (withAnim)
                    ViewAnimator.CloseViewWithCollapsibleAnim(view, buttonLocalPos, callback);
                else
                    callback?.Invoke();
            };
        }, (debugName, exception) =>
        {
            // The retry uses the parameterless overload.
            AssetLoadinErrorHandler(debugName, exception, LoadAndOpenMyProfilePage);
        });
    }
    public void LoadAndOpenOtherProfilePage(RectTransform openerButton = null)
    {
        _assetsSpawner.GetOtherProfile(_canvas.transform, (instance) =>
        {
            HideMenuItems();
            var view = instance.GetComponent<RectTransform>();

            var posReference = _otherProfileButton.gameObject.GetComponent<RectTransform>();
            var buttonLocalPos = openerButton != null
                ? openerButton.CentrePos(true)
                : posReference.CentrePos();

            var releaser = instance.GetComponent<AddressableReleaser>();

            releaser.OnReleaseNeed = (_, withAnim, callback) =>
            {
                TryShowMenuItems();

                if (withAnim)
                    ViewAnimator.CloseViewWithCollapsibleAnim(view, buttonLocalPos, callback);
                else
                    callback?.Invoke();
            };
        }, (debugName, exception) =>
        {
            // The retry captures openerButton, so the reloaded view collapses to the same button.
            AssetLoadinErrorHandler(debugName, exception, () => LoadAndOpenOtherProfilePage(openerButton));
        });
    }
    /// <summary>
    /// Opened from a media object in the world, so the collapse target is converted from world
    /// space into canvas-local space.
    /// </summary>
    public void LoadAndOpenAdsFeedViewer(Vector3 openerMediaWorldPos, Action<WorldAdFeedsViewer> onCreated)
    {
        _assetsSpawner.GetAdsFeedViewer(_canvas.transform, (instance) =>
        {
            HideMenuItems();
            var view = instance.GetComponent<RectTransform>();

            // The cast to Vector2 drops the depth component returned by WorldToScreenPoint.
            var mediaScreenPos = (Vector2)Camera.main.WorldToScreenPoint(openerMediaWorldPos);

            // The null camera argument is the form Unity uses for a Screen Space - Overlay canvas.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_canvas.transform as RectTransform, mediaScreenPos, null, out var localPos);

            var releaser = instance.GetComponent<AddressableReleaser>();

            releaser.OnReleaseNeed = (_, withAnim, callback) =>
            {
                TryShowMenuItems();

                if (withAnim)
                    ViewAnimator.CloseViewWithCollapsibleAnim(view, localPos, callback);
                else
                    callback?.Invoke();
            };

            var viewController = instance.GetComponent<WorldAdFeedsViewer>();
            // The caller receives the controller only after the release handler is set.
            onCreated?.Invoke(viewController);
        }, (debugName, exception) =>
        {
            // The retry reuses the same world position and creation callback.
            AssetLoadinErrorHandler(debugName, exception, () => LoadAndOpenAdsFeedViewer(openerMediaWorldPos, onCreated));
        });
    }

    /// <summary>
    /// A null AuthData counts as logged out through the null-conditional access. The pop-up offers
    /// the login view, and the result tells the caller whether to continue.
    /// </summary>
    public bool CheckAuthenticationOnButtonClick(string message)
    {
        var authData = RuntimeData.MyProfileData.AuthData;
        
        if (authData?.Token == null)
            PopUpManager.Instance.ShowCancelablePopUp(message, "Login", OpenLoginView, null);

        return authData?.Token != null;
    }
    private void AssetLoadinErrorHandler(string debugName, Exception exception, Action tryAgainAction)
    {
        // The message format receives debugName as argument 0 and the exception as argument 1; the
        // pop-up's retry runs tryAgainAction.
        PopUpManager.Instance.ShowErrorPopUp
            (
            string.Format(Scriptables.Messages.Instance.AssetUploadingErrorMessage, debugName, exception),
            () => tryAgainAction?.Invoke(),
            null
            );
    }
    public void OpenLoginView()
    {
        UIManager.Instance.Authentificate();
    }
}

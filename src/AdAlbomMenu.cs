/*
 * Drives the options menu attached to one ad album post. Set binds the post and its owner and
 * decides which buttons show. The click handlers, wired once in Awake, read the post and user ids
 * from that bound data, so Set must run before any button is used. Saving and unsaving call
 * RequestManager and mirror a success into RuntimeData.MyProfileData.savedAds, swapping the save
 * and unsave buttons. Reporting and blocking go through the injected report views, whose callbacks
 * raise static events shared by every menu instance.
 */
using Data;
using Scriptables;
using System;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using Zenject;

public class AdAlbomMenu : MonoBehaviour
{
    [SerializeField] private GameObject _menuView;
    [SerializeField] private Button _menuBtn;
    [SerializeField] private Button _reportBtn;
    [SerializeField] private LoadingableButton _blockUserBtn;
    [SerializeField] private LoadingableButton _saveBtn;
    [SerializeField] private LoadingableButton _unsaveBtn;
    /// <summary>
    /// Raised only after a successful unsave that also removed the post from the local saved list.
    /// </summary>
    public UnityEvent OnUnsaved;
    /// <summary>
    /// Two ReportView instances told apart by Zenject id: this one receives post ids, the user one
    /// receives user ids.
    /// </summary>
    [Inject(Id = "Post")] private ReportView _postReportView;
    [Inject(Id = "User")] private ReportView _userReportView;

    private AdAndOwnerData _adAndOwnerData;

    private int UserId => _adAndOwnerData.profileShortData.id;
    private int PostId => _adAndOwnerData.adAlbomData.id;

    /// <summary>
    /// Static, so subscribers hear about blocks and reports from any menu instance; the payload is
    /// the user or post id.
    /// </summary>
    public static event Action<int> OnUserBlocked;
    public static event Action<int> OnPostReported;

    private void Awake()
    {
        _menuBtn.onClick.AddListener(OpenMenu);
        _reportBtn.onClick.AddListener(OpenReport);
        _saveBtn.onClick.AddListener(Save);
        _unsaveBtn.onClick.AddListener(Unsave);
        _blockUserBtn.onClick.AddListener(OpenBlock);
    }

    /// <summary>
    /// Resets the menu to closed each time. For the user's own post the menu button is hidden and
    /// the method returns early, so the save buttons keep whatever state they had. With no profile
    /// loaded the null-conditional comparison is false, so the menu stays visible.
    /// </summary>
    public void Set(AdAndOwnerData adAndOwnerData)
    {
        _adAndOwnerData = adAndOwnerData;
        _menuView.SetActive(false);
        _menuBtn.gameObject.SetActive(true);
        if (UserId == RuntimeData.MyProfileData?.id)
        {
            _menuBtn.gameObject.SetActive(false);
            return;
        }
        // Save and unsave are mutually exclusive: unsave shows only when the post id is already a
        // key in savedAds.
        if (RuntimeData.MyProfileData != null && RuntimeData.MyProfileData.savedAds.ContainsKey(PostId))
        {
            _saveBtn.gameObject.SetActive(false);
            _unsaveBtn.gameObject.SetActive(true);
        }
        else
        {
            _saveBtn.gameObject.SetActive(true); 
            _unsaveBtn.gameObject.SetActive(false);
        }
    }

    private void OpenMenu()
    {
        // The menu toggles only when the authentication check passes; otherwise nothing changes.
        if (!MenuManager.Instance.CheckAuthenticationOnButtonClick("You must be logged in to open menu"))
        {
            return;
        }
        _menuView.SetActive(!_menuView.activeSelf);   
    }

    private void Save()
    {
        // Loading is turned off again in both the success and the failure callback.
        _saveBtn.SetLoading(true);
        RequestManager.SaveAd(
            PostId,
            (_) => {
                // TryAdd returns false when the post is already saved locally; that case shows the
                // generic error and leaves the buttons as they are, even though the request itself
                // succeeded.
                if (RuntimeData.MyProfileData.savedAds.TryAdd(PostId, _adAndOwnerData))
                {
                    PopUpManager.Instance.ShowDisappearingPopUpPrefab("Saved", null, 2);
                    _saveBtn.gameObject.SetActive(false);
                    _unsaveBtn.gameObject.SetActive(true);
                }
                else
                {
                    PopUpManager.Instance.ShowDisappearingPopUpPrefab(Messages.Instance.SomethingWentWrong, null, 2);
                }
                _saveBtn.SetLoading(false);
            },
            (_, _) => {
                PopUpManager.Instance.ShowDisappearingPopUpPrefab(Messages.Instance.SomethingWentWrong, null, 2);
                _saveBtn.SetLoading(false);
            });
    }

    private void Unsave()
    {
        _unsaveBtn.SetLoading(true);
        // The request takes a list of ids, so the single post id is wrapped in a one-element list.
        RequestManager.UnsaveAds(
            new System.Collections.Generic.List<int>() { PostId },
            (_) => {
                // Remove returns false if the post was not in the local list, and in that case
                // OnUnsaved is not raised.
                if (RuntimeData.MyProfileData.savedAds.Remove(PostId))
                {
                    PopUpManager.Instance.ShowDisappearingPopUpPrefab("Unsaved", null, 2);
                    _unsaveBtn.gameObject.SetActive(false);
                    _saveBtn.gameObject.SetActive(true);
                    OnUnsaved?.Invoke();                    
                }
                else
                {
                    PopUpManager.Instance.ShowDisappearingPopUpPrefab(Messages.Instance.SomethingWentWrong, null, 2);
                }
                _unsaveBtn.SetLoading(false);
            },
            (_, _) => {
                PopUpManager.Instance.ShowDisappearingPopUpPrefab(Messages.Instance.SomethingWentWrong, null, 2);
                _unsaveBtn.SetLoading(false);
            });
    }

    private void OpenBlock()
    {
        // Both report views get this menu's RectTransform and the id to act on; the callback
        // passed in is what updates local state and raises the static events.
        _userReportView.Open(OnBlocked, transform as RectTransform, UserId);
    }

    private void OpenReport()
    {
        _postReportView.Open(OnReported, transform as RectTransform, PostId); 
    }

    private void OnReported()
    {
        OnPostReported?.Invoke(_adAndOwnerData.adAlbomData.id);
    }

    private void OnBlocked()
    {
        // The block is recorded locally before it is announced; TryAdd leaves an existing entry
        // untouched.
        RuntimeData.MyProfileData.blockedUsers.TryAdd(UserId, _adAndOwnerData.profileShortData);
        OnUserBlocked?.Invoke(_adAndOwnerData.profileShortData.id);
    }
}

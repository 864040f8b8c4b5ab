/*
 * Viewer for the user's own ads, adding edit, stats and delete buttons, an ad status display and a
 * view count. Edit hands the album to _adMaker and hides this view; the maker reports back through
 * OnAlbomEdited, which rebuilds, reopens or closes the view depending on what it gets. Delete asks
 * for confirmation, sends a delete request for this ad's id and, on success, reports the album to
 * the owner and closes.
 */
using System.Collections.Generic;
using Data;
using Newtonsoft.Json.Linq;
using Scriptables;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MyAdAlbomViewer : AdAlbomViewer
{
    [SerializeField]
    protected AdMaker _adMaker;

    [SerializeField]
    protected ViewsShower _viewsShower;

    [SerializeField]
    protected Button _editButton;

    [SerializeField]
    protected Button _statsButton;

    [SerializeField]
    protected Button _deleteButton;

    [SerializeField]
    protected UI.AdStatus _adStatus;

    private UnityAction<AdAlbomData> _onAlbomEdited;
    private UnityAction<AdAlbomData> _onAlbomDeleted;

    protected override void Awake()
    {
        base.Awake();

        _editButton.onClick.AddListener(EditButtonClickHandler);
        _statsButton.onClick.AddListener(StatsButtonClickHandler);
        _deleteButton.onClick.AddListener(DeletedButtonClickHandler);
    }

    /// <summary>
    /// Runs the base setup first, so _albomData is set before the status and view count read it as
    /// MyAdAlbomData. The callbacks are kept so OnAlbomEdited can pass them to the next Initialize.
    /// </summary>
    public void Initialize(AdAlbomData albomData, UnityAction<AdAlbomData> onAlbomEdited, UnityAction<AdAlbomData> onAlbomDeleted, UnityAction onCameBackNeed)
    {
        base.Initialize(albomData);

        _onAlbomEdited = onAlbomEdited;
        _onAlbomDeleted = onAlbomDeleted;
        _onCameBackNeed = onCameBackNeed;

        MyAdAlbomData myAdAlbomData = _albomData as MyAdAlbomData;
        _adStatus.Initialize(myAdAlbomData);

        _viewsShower.SetCount((_albomData as MyAdAlbomData).views);
    }

    protected void EditButtonClickHandler()
    {
        // Kept false while the maker is open so that disabling this view does not clear the album
        // through Prepare; OnAlbomEdited sets it back.
        _resetOnDisable = false;

        _adMaker.gameObject.SetActive(true);
        _adMaker.EditAlbom(AlbomData as AdAlbomData, OnAlbomEdited);
        CloseView();
    }

    protected void StatsButtonClickHandler()
    {

    }

    protected void DeletedButtonClickHandler()
    {
        string message;
        // An active ad gets a warning that it will also be stopped.
        if ((_albomData as MyAdAlbomData).status == AdStatus.Active)
        {
            message = "Are you sure you want to stop and delete this advertisement?";
        }
        else
        {
            message = "Are you sure you want to delete this advertisement?";
        }

        PopUpManager.Instance.ShowDeleteConfirmPopUp(
            message,
            () =>
                {
                    // Loading is shown before the request and hidden in both outcomes.
                    PopUpManager.Instance.ShowLoading(null, LoadingType.Simple, InputDisablerType.Transparent, null);
                    RequestManager.DeleteUserData(
                        new List<int>()
                        {
                            _albomData.id
                        },
                        UserDataType.Advertisement,
                        _ =>
                        {
                            PopUpManager.Instance.HideLoading(LoadingType.Simple);
                            // The owner is notified before CloseView, while _albomData is still
                            // set.
                            _onAlbomDeleted?.Invoke(_albomData as AdAlbomData);
                            PopUpManager.Instance.ShowDisappearingPopUpPrefab(Messages.Instance.Deleted);
                            CloseView();
                        },
                        (_, _) =>
                        {
                            // On failure only an error message is shown; the view stays open with
                            // the album.
                            PopUpManager.Instance.HideLoading(LoadingType.Simple);
                            PopUpManager.Instance.ShowDisappearingPopUpPrefab(string.Format(Messages.Instance.SomethingWentWrongDeletingFormat, "the advertisement"));
                        });
                });
    }

    protected override void BackButtonClickHandler()
    {
        _onCameBackNeed?.Invoke();
        CloseView();
    }

    /// <summary>
    /// Three outcomes from the maker: data with media means saved, null means cancelled, and data
    /// with no media is handled as a deletion.
    /// </summary>
    protected void OnAlbomEdited(AdAlbomData albomData)
    {
        _resetOnDisable = true;

        if (albomData != null && albomData.Count > 0)
        {
            _onAlbomEdited?.Invoke(albomData);

            // Prepare runs here because OnDisable would not have cleared the old content while
            // _resetOnDisable was false.
            Prepare();
            // The view is reopened before Initialize because SetFields starts a coroutine, which
            // Unity does not start on an inactive object.
            OpenView();
            // Re-runs setup with the stored callbacks so later edits and deletes still reach the
            // owner.
            Initialize(albomData, _onAlbomEdited, _onAlbomDeleted, _onCameBackNeed);
        }
        else if (albomData == null)
        {
            OpenView();
        }
        else if (albomData.Count == 0)
        {
            _onAlbomDeleted?.Invoke(albomData);
            CloseView();

        }
    }

    protected void OpenView()
    {
        gameObject.transform.parent.gameObject.SetActive(true);
    }
}

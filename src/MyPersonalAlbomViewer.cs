/*
 * Viewer for the user's own personal albums, following the same flow as for own ads, with
 * _albomMaker as the editor, PersonalAlbom as the delete type, and a view count but no status.
 * Edit keeps the content through the hide and waits for OnAlbomEdited; delete confirms, sends one
 * id and closes on success.
 */
using Data;
using Scriptables;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MyPersonalAlbomViewer : PersonalAlbomViewer
{
    [SerializeField]
    protected PersonalPostMaker _albomMaker;

    [SerializeField]
    protected ViewsShower _viewsShower;

    [SerializeField]
    protected Button _editButton;

    [SerializeField]
    protected Button _statsButton;

    [SerializeField]
    protected Button _deleteButton;

    private UnityAction<MyPersonalAlbomData> _onAlbomEdited;
    private UnityAction<MyPersonalAlbomData> _onAlbomDeleted;

    protected override void Awake()
    {
        base.Awake();

        _editButton.onClick.AddListener(EditButtonClickHandler);
        _statsButton.onClick.AddListener(StatsButtonClickHandler);
        _deleteButton.onClick.AddListener(DeletedButtonClickHandler);
    }

    public void Initialize(MyPersonalAlbomData albomData, UnityAction<MyPersonalAlbomData> onAlbomEdited, UnityAction<MyPersonalAlbomData> onAlbomDeleted, UnityAction onCameBackNeed)
    {
        // The one-argument AlbomViewer.Initialize is used, so the back callback is stored here
        // rather than by PersonalAlbomViewer's overload.
        base.Initialize(albomData);

        _onAlbomEdited = onAlbomEdited;
        _onAlbomDeleted = onAlbomDeleted;
        _onCameBackNeed = onCameBackNeed;

        _viewsShower.SetCount((_albomData as MyPersonalAlbomData).views);
    }

    protected void EditButtonClickHandler()
    {
        // Stops OnDisable from clearing the album when CloseView hides this view for the editor;
        // OnAlbomEdited turns it back on.
        _resetOnDisable = false;

        _albomMaker.gameObject.SetActive(true);
        _albomMaker.EditAlbom(AlbomData as MyPersonalAlbomData, OnAlbomEdited);
        CloseView();
    }

    protected void StatsButtonClickHandler()
    {

    }

    protected void DeletedButtonClickHandler()
    {
        PopUpManager.Instance.ShowDeleteConfirmPopUp(
            () =>
            {
                // Loading covers the request and is hidden in both outcomes; on failure the view
                // stays open.
                PopUpManager.Instance.ShowLoading(null, LoadingType.Simple, InputDisablerType.Transparent, null);
                RequestManager.DeleteUserData(
                    new System.Collections.Generic.List<int>()
                    {
                        _albomData.id
                    },
                    UserDataType.PersonalAlbom,
                    _ =>
                    {
                        PopUpManager.Instance.HideLoading(LoadingType.Simple);
                        // Notified before CloseView, while _albomData is still set.
                        _onAlbomDeleted?.Invoke(_albomData as MyPersonalAlbomData);
                        PopUpManager.Instance.ShowDisappearingPopUpPrefab(Messages.Instance.Deleted);
                        CloseView();

                    },
                    (_, _) =>
                    {
                        PopUpManager.Instance.HideLoading(LoadingType.Simple);
                        PopUpManager.Instance.ShowDisappearingPopUpPrefab(string.Format(Messages.Instance.SomethingWentWrongDeletingFormat, "the album"));
                    });
            },
            "album");
    }

    protected override void BackButtonClickHandler()
    {
        _onCameBackNeed?.Invoke();
        CloseView();
    }

    /// <summary>
    /// Null means the edit was cancelled and the view only reopens; an album with no media left
    /// counts as deleted and the view closes; otherwise the owner is notified and the view is
    /// rebuilt from the edited data.
    /// </summary>
    protected void OnAlbomEdited(MyPersonalAlbomData albomData)
    {
        _resetOnDisable = true;

        if (albomData != null && albomData.Count > 0)
        {
            Debug.Log("Edited");
            _onAlbomEdited?.Invoke(albomData);

            // Cleared explicitly because OnDisable skipped Prepare while _resetOnDisable was
            // false.
            Prepare();
            // Reopened before Initialize since SetFields starts a coroutine, which needs an active
            // object.
            OpenView();
            Initialize(albomData, _onAlbomEdited, _onAlbomDeleted, _onCameBackNeed);
        }
        else if (albomData == null)
        {
            Debug.Log("Canceled");
            OpenView();
        }
        else if (albomData.Count == 0)
        {
            Debug.Log("Deleted");
            _onAlbomDeleted?.Invoke(albomData);
            CloseView();

        }
    }

    protected void OpenView()
    {
        gameObject.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hiding the parent deactivates this view too, which runs OnDisable.
    /// </summary>
    protected override void CloseView()
    {
        gameObject.transform.parent.gameObject.SetActive(false);
    }
}

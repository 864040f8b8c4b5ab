/*
 * Viewer for an ad the user saved, showing its owner's profile and a menu, with a button that
 * removes the ad from the saved list. Removal asks for confirmation, sends an unsave request for
 * this ad's id and, on success, goes through Remove, which tells the owner and closes the view.
 */
using Data;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SavedAdAlbomViewer : AdAlbomViewer
{
    [SerializeField]
    protected Button _romoveFromSavedAdsButton;

    [SerializeField]
    protected ProfileShortDataViewer _profileShortDataViewer;

    [SerializeField]
    private AdAlbomMenu _menu;

    protected UnityAction<AdAlbomData> _onRemovedFromSavedAds;

    protected override void Awake()
    {
        base.Awake();

        _romoveFromSavedAdsButton.onClick.AddListener(DeleteButtonClickHandler);
    }

    public void Initialize(AdAndOwnerData adAndOwnerData, UnityAction onCameBackNeed, UnityAction<AdAlbomData> onRemovedFromSavedAds)
    {
        base.Initialize(adAndOwnerData.adAlbomData, onCameBackNeed);
        _profileShortDataViewer.Initialize(adAndOwnerData.profileShortData);
        _onRemovedFromSavedAds = onRemovedFromSavedAds;

        _menu.Set(adAndOwnerData);
    }

    private void DeleteButtonClickHandler()
    {
        PopUpManager.Instance.ShowDeleteConfirmPopUp(
            "Are you sure you want to remove this advertisement from saved list?",
            () =>
            {
                RequestManager.UnsaveAds(
                    new System.Collections.Generic.List<int>()
                    {
                        _albomData.id
                    },
                    _ =>
                    {
                        Remove();
                    },
                    null);
            });
    }

    /// <summary>
    /// The callback runs before CloseView, since hiding the view can run Prepare through OnDisable,
    /// which sets _albomData to null.
    /// </summary>
    public void Remove()
    {
        _onRemovedFromSavedAds?.Invoke(_albomData as AdAlbomData);

        CloseView();
    }
}

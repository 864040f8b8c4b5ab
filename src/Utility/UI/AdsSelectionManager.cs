/*
 * Tracks selected ads by listening to AdAlbomPreviewerHoldSelector only while enabled, and deletes
 * the selection through a confirm popup and a server unsave request. On success it hides the
 * loading view, raises OnRemoved for each ad, runs the base deletion and shows a short message. On
 * failure it only hides loading and shows an error, leaving the selection as it was.
 */
using UnityEngine;
using Data;
using System.Linq;

namespace Utility.UI
{
    public class AdsSelectionManager : SelectionManager<AdAlbomData>
    {
        public static event System.Action<AdAlbomData> OnRemoved;

        protected override void OnEnable()
        {
            base.OnEnable();

            AdAlbomPreviewerHoldSelector.OnAdSelected += OnObjectSelected;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            AdAlbomPreviewerHoldSelector.OnAdSelected -= OnObjectSelected;
        }

        protected override void DeleteSelected()
        {
            global::UI.PopUpManager.Instance.ShowDeleteConfirmPopUp("Are you sure you want to delete this advertisements?", delegate {
                global::UI.PopUpManager.Instance.ShowLoading();
                // The id list is built when the user confirms, from the selection at that moment,
                // not when the popup opens.
                RequestManager.UnsaveAds(_selectedObjects.Select(obj => obj.id).ToList(), _ => {

                    global::UI.PopUpManager.Instance.HideLoading(global::UI.LoadingType.Simple);

                    // Listeners hear about each removed ad before base.DeleteSelected runs.
                    foreach (var removedAd in _selectedObjects)
                    {
                        OnRemoved?.Invoke(removedAd);
                    }

                    base.DeleteSelected();
                    global::UI.PopUpManager.Instance.ShowDisappearingPopUpPrefab(Scriptables.Messages.Instance.Deleted, null, 2);
                }, (_, error) => { global::UI.PopUpManager.Instance.HideLoading(global::UI.LoadingType.Simple); global::UI.PopUpManager.Instance.ShowDisappearingPopUpPrefab(Scriptables.Messages.Instance.SomethingWentWrong, null, 2); });
            });
        }
    }
}

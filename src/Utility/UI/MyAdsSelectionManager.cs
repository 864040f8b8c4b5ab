/*
 * Tracks the user's selected own ads through MyAdAlbomPreviewerHoldSelector while enabled, and
 * after confirmation deletes them as Advertisement user data. The prompt warns how many of the
 * selected ads are active. Success raises OnRemoved for each ad, runs the base deletion and shows
 * a message, while failure only hides loading and shows an error.
 */
using System.Linq;
using Data;
using UnityEngine;

namespace Utility.UI
{
    public class MyAdsSelectionManager : SelectionManager<MyAdAlbomData>
    {
        public static event System.Action<MyAdAlbomData> OnRemoved;

        protected override void OnEnable()
        {
            base.OnEnable();

            MyAdAlbomPreviewerHoldSelector.OnMyAdSelected += OnObjectSelected;
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            MyAdAlbomPreviewerHoldSelector.OnMyAdSelected -= OnObjectSelected;
        }

        protected override void DeleteSelected()
        {
            // Example: 5 selected ads with 2 active make the prompt say that 2 active ads are
            // selected and will be stopped; with none active, the plain question is used.
            int activeCount = _selectedObjects.Count(ad => ad.status == AdStatus.Active);
            var message = "Are you sure you want to delete these advertisements?";

            if(activeCount > 0)
            {
                message = $"Are you sure you want to stop and delete these advertisements?\n\nnote: you have selected {activeCount} active ads";
            }

            global::UI.PopUpManager.Instance.ShowDeleteConfirmPopUp(message, delegate {
                global::UI.PopUpManager.Instance.ShowLoading();
                // Ids are collected when the user confirms, from the selection at that moment.
                RequestManager.DeleteUserData(_selectedObjects.Select(obj => obj.id).ToList(), UserDataType.Advertisement, _ => {

                    global::UI.PopUpManager.Instance.HideLoading(global::UI.LoadingType.Simple);

                    // OnRemoved fires for every ad before base.DeleteSelected runs.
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

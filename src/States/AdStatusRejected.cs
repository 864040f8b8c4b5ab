/*
 * Shows a rejected ad and lets the user fetch the rejection reason. Enter hides the points, the
 * date and the action buttons and shows one message button. Clicking it shows a loading indicator
 * and requests this ad's message by id, then shows the message in a confirmation popup or a
 * generic error popup. Exit is the only place the button is hidden again, because the other status
 * states leave it untouched.
 */
using UI;
using UnityEngine;

namespace States
{
    using AdStatus = UI.AdStatus;

    public class AdStatusRejected : AdStatusState
    {
        public AdStatusRejected(AdStatus adStatus) : base(adStatus) { }

        public override void Enter()
        {
            _adStatus.statusText.text = "Rejected";
            _adStatus.pointsParent.SetActive(false);
            _adStatus.expendDateText.gameObject.SetActive(false);
            _adStatus.reactivateButton.gameObject.SetActive(false);
            _adStatus.activateButton.gameObject.SetActive(false);
            _adStatus.stopButton.gameObject.SetActive(false);
            _adStatus.showRejectMessageButton.gameObject.SetActive(true);
            // Clearing listeners first stops repeated entries into this state from stacking
            // handlers, which would send one request per stacked handler on a single click.
            _adStatus.showRejectMessageButton.onClick.RemoveAllListeners();
            _adStatus.showRejectMessageButton.onClick.AddListener(ShowRejectMessage);
        }

        public override void Exit()
        {
            _adStatus.showRejectMessageButton.gameObject.SetActive(false);
        }

        private void ShowRejectMessage()
        {
            PopUpManager.Instance.ShowLoading();
            RequestManager.GetRejectedAdMessage(_adStatus.MyAdAlbomData.id, 
                (message) => 
                {
                    PopUpManager.Instance.ShowConfirmationPopUp(null, message);
                    // Both callbacks hide the loading indicator after the popup is shown, so the
                    // indicator clears on success and on failure.
                    PopUpManager.Instance.HideLoading(LoadingType.Simple);
                },
                (_, _) =>
                {
                    PopUpManager.Instance.ShowDisappearingPopUpPrefab(Scriptables.Messages.Instance.SomethingWentWrong);
                    PopUpManager.Instance.HideLoading(LoadingType.Simple);
                });
        }
    }
}

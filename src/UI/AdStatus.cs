/*
 * Shows the status of one of the user's ads and drives the buttons that change it. Initialize
 * stores the ad data and picks a state object from its status. Each SetStatus* helper writes the
 * status back into that data and gives the state machine a new state built around this component,
 * so the stored status and the shown state stay in step. The button handlers send requests through
 * RequestManager inside the loading overlay. On success the display switches to Active or Stoped;
 * on failure they only hide the overlay and leave the status unchanged.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Scriptables;
using States;
using UnityEngine.Events;
using System;
using Data;

namespace UI
{
    public class AdStatus : MonoBehaviour
    {
        private StateMachine _stateMachine = new StateMachine();

        public TextMeshProUGUI statusText;
        public GameObject pointsParent;
        public TextMeshProUGUI expendDateText;
        public Button reactivateButton;
        public Button activateButton;
        public Button stopButton;
        public Button showRejectMessageButton;
        /// <summary>
        /// Set by Initialize. The SetStatus* helpers and the click handlers dereference it, so
        /// Initialize has to run before any of them.
        /// </summary>
        private MyAdAlbomData _myAdAlbomData;


        public DateTime ExpendDate
        {
            get => _myAdAlbomData.ExpendDate;
        }

        public MyAdAlbomData MyAdAlbomData
        {
            get => _myAdAlbomData;
        }


        /// <summary>
        /// Enters whatever state the machine holds when Start runs, which is the one set by
        /// Initialize if that ran earlier.
        /// </summary>
        private void Start()
        {
            _stateMachine.CurrentState.Enter();
        }

        /// <summary>
        /// Reapplies the stored status each time the object is enabled again; before Initialize
        /// there is no data, so nothing happens.
        /// </summary>
        private void OnEnable()
        {
            if (_myAdAlbomData != null)
            {
                SetStatus(_myAdAlbomData.status);
            }
        }

        private void OnDestroy()
        {
            _stateMachine = null;
        }

        public void Initialize(MyAdAlbomData myAdAlbomData)
        {
            _myAdAlbomData = myAdAlbomData;

            SetStatus(myAdAlbomData.status);
        }

        /// <summary>
        /// Any value other than the four named cases, Active included, falls through to the default
        /// and is written back to the data as Active.
        /// </summary>
        public void SetStatus(global::AdStatus statusId)
        {
            switch (statusId)
            {
                case global::AdStatus.InReview:
                    {
                        SetStatusInReview();
                        break;
                    }

                case global::AdStatus.Stoped:
                    {
                        SetStatusStoped();
                        break;
                    }

                case global::AdStatus.Expended:
                    {
                        SetStatusExpended();
                        break;
                    }

                case global::AdStatus.Rejected:
                    {
                        SetStatusRejected();
                        break;
                    }

                default:
                    {
                        SetStatusActive();
                        break;
                    }
            }
        }

        /// <summary>
        /// Each helper sets the data's status and then builds a fresh state object rather than
        /// reusing an earlier one.
        /// </summary>
        private void SetStatusInReview()
        {
            _myAdAlbomData.status = global::AdStatus.InReview;
            _stateMachine.ChangeState(new AdStatusInReview(this));
        }

        private void SetStatusActive()
        {
            _myAdAlbomData.status = global::AdStatus.Active;
            _stateMachine.ChangeState(new AdStatusActive(this));
        }

        private void SetStatusStoped()
        {
            _myAdAlbomData.status = global::AdStatus.Stoped;
            _stateMachine.ChangeState(new AdStatusStoped(this));
        }

        private void SetStatusExpended()
        {
            _myAdAlbomData.status = global::AdStatus.Expended;
            _stateMachine.ChangeState(new AdStatusExpended(this));
        }

        private void SetStatusRejected()
        {
            _myAdAlbomData.status = global::AdStatus.Rejected;
            _stateMachine.ChangeState(new AdStatusRejected(this));
        }

        /// <summary>
        /// Assigning OnTimeSeted replaces any earlier callback instead of adding to it, so only the
        /// most recently clicked ad reacts when the user confirms a number in the shared picker.
        /// </summary>
        public void ReadvertizeButtonClickHandler()
        {
            MyProfileManager.Instance.ShowReadvertiseView();
            
            // dur is the number returned by the picker; on success it is stored with the server's
            // new expiry date before the display switches to Active.
            CircularTimer.OnTimeSeted = (int dur) =>
            {
                PopUpManager.Instance.ShowLoading();
                RequestManager.ReadvertiseAd(_myAdAlbomData.id, dur,
                    (DateTime expendDate) =>
                    {
                        _myAdAlbomData.expendDate = expendDate;
                        _myAdAlbomData.duration = dur;

                        SetStatusActive();
                        PopUpManager.Instance.HideLoading();
                    },
                    (int _, string _) =>
                    {
                        PopUpManager.Instance.HideLoading();
                    });
            };
        }

        /// <summary>
        /// Same flow as ReadvertizeButtonClickHandler but through ActivateAd; the error text is
        /// also written to the log.
        /// </summary>
        public void ActivateButtonClickHandler()
        {
            MyProfileManager.Instance.ShowReadvertiseView();
            
            CircularTimer.OnTimeSeted = (int dur) =>
            {
                PopUpManager.Instance.ShowLoading();
                RequestManager.ActivateAd(_myAdAlbomData.id, dur,
                    (DateTime expendDate) =>
                    {
                        _myAdAlbomData.expendDate = expendDate;
                        _myAdAlbomData.duration = dur;

                        SetStatusActive();
                        PopUpManager.Instance.HideLoading();
                    },
                    (int _, string s) =>
                    {
                        PopUpManager.Instance.HideLoading();
                        Debug.Log(s);
                    });
            };
        }

        /// <summary>
        /// Nothing is sent until the user confirms the prompt; the success payload is ignored and
        /// the ad is shown as Stoped.
        /// </summary>
        public void StopButtonClickHandler()
        {
            PopUpManager.Instance.ShowConfirmationPopUp(
                () => 
                {
                    PopUpManager.Instance.ShowLoading();
                    RequestManager.StopAd(_myAdAlbomData.id,
                        (_)=>
                        {
                            SetStatusStoped();
                            PopUpManager.Instance.HideLoading();
                        },
                        (int _, string _) =>
                        {
                            PopUpManager.Instance.HideLoading();
                        });
                },
                "Are you sure you want to stop this advertisement?\nnote: you can always reactivate it");
        }
    }
}

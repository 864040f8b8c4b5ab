/*
 * Puts the ad status view into review mode: the label is set, the point images get the same
 * 222/1/39 tint used for expended and stopped ads with their alpha kept, the end date is hidden,
 * and none of the reactivate, activate or stop buttons is shown, so nothing can be acted on while
 * the ad is in review.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace States
{
    using AdStatus = UI.AdStatus;

    public class AdStatusInReview : AdStatusState
    {
        public AdStatusInReview(AdStatus adStatus) : base(adStatus) { }

        public override void Enter()
        {
            _adStatus.statusText.text = "In review";
            _adStatus.pointsParent.SetActive(true);
            foreach (Transform item in _adStatus.pointsParent.transform)
            {
                var img = item.GetComponent<Image>();
                img.color = new Color(222f / 255, 1f / 255, 39f / 255, img.color.a);
            }
            _adStatus.expendDateText.gameObject.SetActive(false);
            _adStatus.reactivateButton.gameObject.SetActive(false);

            _adStatus.activateButton.gameObject.SetActive(false);
            _adStatus.stopButton.gameObject.SetActive(false);
        }
    }
}

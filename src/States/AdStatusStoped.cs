/*
 * Puts the ad status view into its stopped look: the label reads "Stoped", the point images get
 * the RGB tint 222/1/39 with their alpha kept, the end date is hidden and only the activate button
 * is shown, so the one action offered is starting the ad again.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace States
{
    using AdStatus = UI.AdStatus;

    public class AdStatusStoped : AdStatusState
    {
        public AdStatusStoped(AdStatus adStatus) : base(adStatus) { }
        public override void Enter()
        {
            _adStatus.statusText.text = "Stoped";
            _adStatus.pointsParent.SetActive(true);
            foreach (Transform item in _adStatus.pointsParent.transform)
            {
                var img = item.GetComponent<Image>();
                img.color = new Color(222f / 255, 1f / 255, 39f / 255, img.color.a);
            }
            _adStatus.expendDateText.gameObject.SetActive(false);
            _adStatus.reactivateButton.gameObject.SetActive(false);
            _adStatus.stopButton.gameObject.SetActive(false);
            _adStatus.activateButton.gameObject.SetActive(true);
        }
    }
}

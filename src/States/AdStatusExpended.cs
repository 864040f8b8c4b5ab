/*
 * Puts the ad status view into its expended look: the label is set, the point images get the RGB
 * tint 222/1/39 with their alpha kept, the end date is hidden and only the reactivate button stays
 * visible.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace States
{
    using AdStatus = UI.AdStatus;

    public class AdStatusExpended : AdStatusState
    {
        public AdStatusExpended(AdStatus adStatus) : base(adStatus) { }

        public override void Enter()
        {
            _adStatus.statusText.text = "Expended";
            _adStatus.pointsParent.SetActive(true);
            foreach (Transform item in _adStatus.pointsParent.transform)
            {
                // Every direct child of pointsParent must carry an Image, because the GetComponent
                // result is used without a check.
                var img = item.GetComponent<Image>();
                img.color = new Color(222f/255, 1f/255, 39f/255, img.color.a);
            }
            _adStatus.expendDateText.gameObject.SetActive(false);
            _adStatus.activateButton.gameObject.SetActive(false);
            _adStatus.stopButton.gameObject.SetActive(false);
            _adStatus.reactivateButton.gameObject.SetActive(true);
        }
    }
}

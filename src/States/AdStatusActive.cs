/*
 * Shows an ad's active state: sets the status label, tints each child image under pointsParent
 * with RGB 177/232/255 while keeping that image's own alpha, shows the end date and leaves only
 * the stop button visible.
 */
using DG.Tweening;
using States;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace States
{
    using AdStatus = UI.AdStatus;

    public class AdStatusActive : AdStatusState
    {
        public AdStatusActive(AdStatus adStatus) : base(adStatus) { }
        public override void Enter()
        {
            _adStatus.statusText.text = "In process";
            _adStatus.pointsParent.SetActive(true);
            foreach (Transform item in _adStatus.pointsParent.transform)
            {
                var img = item.GetComponent<Image>();
                img.color = new Color(177f/255,232f/255,1f, img.color.a);
            }
            _adStatus.expendDateText.gameObject.SetActive(true);
            // Date drops the time of day, so only the year-month-day of ExpendDate is printed
            // after "Ends".
            _adStatus.expendDateText.text = "Ends " + _adStatus.ExpendDate.Date.ToString("yyyy-MM-dd");
            _adStatus.reactivateButton.gameObject.SetActive(false);
            _adStatus.activateButton.gameObject.SetActive(false);
            _adStatus.stopButton.gameObject.SetActive(true);
        }
    }
}

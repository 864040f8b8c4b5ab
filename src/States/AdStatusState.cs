/*
 * Base for ad status states; it holds the AdStatus view that each subclass reconfigures.
 */
using UI;
using UnityEngine;

namespace States
{
    using AdStatus = UI.AdStatus;

    public class AdStatusState : State
    {
        protected AdStatus _adStatus;

        public AdStatusState(AdStatus adStatus)
        {
            _adStatus = adStatus;
        }
    }
}

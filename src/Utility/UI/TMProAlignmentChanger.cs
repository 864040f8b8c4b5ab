/*
 * Switches a TextMeshPro UI text between two horizontal alignments set in the Inspector, choosing
 * one by a bool argument.
 */
using TMPro;
using UnityEngine;

namespace Utility.UI
{
    public class TMProAlignmentChanger : MonoBehaviour
    {
        #region Variables

        [SerializeField]
        private TextMeshProUGUI _tMPro;
        [SerializeField]
        private HorizontalAlignmentOptions _onAlignment;
        [SerializeField]
        private HorizontalAlignmentOptions _offAlignment;

        #endregion

        public void ChangeTextAlignment(bool value)
        {
            if (value)
            {
                // Assigns only when the alignment differs, so a call that repeats the current
                // state leaves the text component alone.
                if (_tMPro.horizontalAlignment != _onAlignment)
                    _tMPro.horizontalAlignment = _onAlignment;
            }
            else
            {
                if (_tMPro.horizontalAlignment != _offAlignment)
                    _tMPro.horizontalAlignment = _offAlignment;
            }
        }
    }
}

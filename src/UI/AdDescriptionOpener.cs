/*
 * Toggles a HeightClamper's maximum height between an expanded value and a collapsed value on each
 * button click. Every enable resets the state to the one chosen by _activeOnEnable, and Awake
 * registers the click listener once.
 */
using Utility.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class AdDescriptionOpener : MonoBehaviour
    {
        [SerializeField] private HeightClamper _heightClamper;
        [SerializeField] private Button _button;
        [SerializeField] private float _activeMaxheight;
        [SerializeField] private float _inactiveMaxHeight;
        [SerializeField] private bool _activeOnEnable;

        private bool _isActive;

        private void Awake()
        {
            _button.onClick.AddListener(ChangeActivity);
        }

        private void OnEnable()
        {
            if (_activeOnEnable)
                Activate();
            else Inactivate();
        }

        private void Activate()
        {
            // _isActive mirrors the applied height, so ChangeActivity knows which value to switch
            // to.
            _heightClamper._size.max = _activeMaxheight;
            _isActive = true;
        }

        private void Inactivate()
        {
            _heightClamper._size.max = _inactiveMaxHeight;
            _isActive = false;
        }

        private void ChangeActivity()
        {
            if (_isActive)
                Inactivate();
            else Activate();
        }
    }
}

/*
 * Base for selection managers: raises OnSelectModeActivated with true when select mode is entered
 * and false when it is left, after subclasses do their own work and call through base.
 */
using System;
using UnityEngine;

namespace Utility.UI
{
    public abstract class SelectionManagerBase : MonoBehaviour
    {
        public event Action<bool> OnSelectModeActivated;

        private bool _isAlreadyenabled;

        private void OnEnable()
        {
            _isAlreadyenabled = true;
        }

        protected virtual void EnableSelectMode()
        {
            // The null check keeps a raise with no subscribers from throwing.
            if (OnSelectModeActivated != null)
            {
                OnSelectModeActivated(true);
            }
        }

        protected virtual void DisableSelectMode()
        {
            if (OnSelectModeActivated != null)
            {
                OnSelectModeActivated(false);
            }
        }
    }
}

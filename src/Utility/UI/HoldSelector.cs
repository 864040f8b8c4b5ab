/*
 * Enters selection mode when the pointer is held for half a second. If pointer-up does not cancel
 * the hold coroutine first, it raises the static OnSelectModeActivated, shows the checkbox, checks
 * it and reports the selection. Later checkbox clicks reach OnSelected through the subscription
 * made in Awake, and subclasses override OnSelected to pass the choice on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace Utility.UI
{
    public class HoldSelector : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private GameObject _checkBoxView;
        [SerializeField] private CheckBox _checkBox;
        [SerializeField] private bool _disableOnDisable = true;
        private Coroutine _holdTimer;

        public static event System.Action OnSelectModeActivated;

        private void Awake()
        {
            _checkBox.OnChecked += OnSelected;
        }

        private void OnDisable()
        {
            if (_disableOnDisable)
            {
                _checkBoxView.SetActive(false);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Each press starts a new timer, and only the latest handle is kept for pointer-up to
            // stop.
            _holdTimer = StartCoroutine(HoldTimer());
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            StopCoroutine(_holdTimer);
        }

        IEnumerator HoldTimer()
        {
            yield return new WaitForSeconds(0.5f);
            OnHolded();
        }

        protected virtual void OnHolded()
        {

            // A visible checkbox means selection mode is already on, so a second hold does
            // nothing.
            if (_checkBoxView.activeSelf)
                return;

            OnSelectModeActivated?.Invoke();
            _checkBoxView.SetActive(true);
            _checkBox.ForceSetValue(true);
            OnSelected(true);
        }

        public virtual void OnSelected(bool value)
        {
        }

        /// <summary>
        /// Both steps are skipped when the box already has this value, so this path reports only
        /// real changes.
        /// </summary>
        public void ForceSelectAndFireEvent(bool value)
        {
            if (_checkBox.IsChecked == value)
                return;
            ForceSelect(value);
            OnSelected(value);
        }

        /// <summary>
        /// ForceSetValue raises no OnChecked, so calling this alone never reaches OnSelected.
        /// </summary>
        public virtual void ForceSelect(bool value)
        {
            _checkBox.ForceSetValue(value);
        }

        public void EnableSelectMode()
        {
            _checkBoxView.SetActive(true);
        }

        public void DisableSelectMode()
        {
            _checkBoxView.SetActive(false);
        }
    }
}

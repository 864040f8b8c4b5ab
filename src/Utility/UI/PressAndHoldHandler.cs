/*
 * Fires an event once a pointer has stayed down on this object for the hold duration. Pointer down
 * resets the timer and sets the hold flag, and an every-frame UniRx stream adds frame time while
 * the flag is set. Pointer up, disabling, or firing clears the flag.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Utility.UI;
using Image = UnityEngine.UI.Image;

namespace Utility.UI
{
    public class PressAndHoldHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private float _holdDuration = 1;
        [SerializeField] private UnityEvent _onHoldPerformed;
        
        private float _duration;

        private bool _holded;

        private void Awake()
        {
            // The subscription lives as long as this component through AddTo, and frames are
            // filtered out while nothing is held.
            Observable.EveryUpdate().Where(_ => _holded)
                .Subscribe(_ => Check()).AddTo(this);
        }

        private void OnDisable()
        {
            _holded = false;
        }

        private void Check()
        {
            _duration += Time.deltaTime;
            if (_duration >= _holdDuration)
            {
                _onHoldPerformed?.Invoke();
                // Clearing the flag makes each press fire at most once; a new press restarts the
                // timer from zero.
                _holded = false;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _duration = 0;
            _holded = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _holded = false;
        }
    }
}

/*
 * Forwards the EventSystem begin-drag, drag and end-drag callbacks to UnityEvents set in the
 * inspector and passes the pointer data through, so drag behavior can be wired without writing
 * code.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Utility.UI
{
    public class DragEvents : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        [SerializeField] private UnityEvent<PointerEventData> onBeginDrag;
        [SerializeField] private UnityEvent<PointerEventData> onDrag;
        [SerializeField] private UnityEvent<PointerEventData> onEndDrag;

        public void OnBeginDrag(PointerEventData eventData)
        {
            onBeginDrag?.Invoke(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            onDrag?.Invoke(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            onEndDrag?.Invoke(eventData);
        }
    }
}

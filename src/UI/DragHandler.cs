/*
 * Forwards drag events from the EventSystem as simple callbacks. Each drag step reports both the
 * current pointer position and the position from the previous step, so subscribers can compute the
 * movement themselves.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UI
{
    public class DragHandler : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        public UnityAction<Vector2, Vector2> onPointerDrag;
        public UnityAction onPointerDragStart;
        public UnityAction onPointerDragEnd;

        Vector2 _lastPos;
        public void OnBeginDrag(PointerEventData eventData)
        {
            _lastPos = eventData.position;
            onPointerDragStart?.Invoke();
        }

        public void OnDrag(PointerEventData eventData)
        {
            // The arguments are (current, previous). For example, with previous (100, 200) and
            // current (110, 195), current minus previous gives a step of (10, -5). The first step
            // is measured from the point where the drag began.
            onPointerDrag?.Invoke(eventData.position, _lastPos);
            _lastPos = eventData.position;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            onPointerDragEnd?.Invoke();
        }
    }
}

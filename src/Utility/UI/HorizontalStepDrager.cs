/*
 * Receives drag callbacks from the EventSystem; beginning and ending a drag do nothing, and each
 * drag event writes a log line.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Utility.UI
{
    public class HorizontalStepDrager : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        public float dragLenght;
        private Vector2 _startPos;

        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        public void OnDrag(PointerEventData eventData)
        {
            Debug.Log("Drag");
        }

        public void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}

/*
 * Scrolls a ScrollRect vertically from drag events on this object. The drag's y delta, times
 * _speed and the frame time, is subtracted from the normalized position, which is then clamped to
 * 0–1.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ManuallyScroller : MonoBehaviour, IDragHandler
{
    [SerializeField] private ScrollRect _scrollRect;
    [SerializeField] private float _speed;

    public void OnDrag(PointerEventData eventData)
    {
        float scrollValue = eventData.delta.y * _speed * Time.deltaTime;
        _scrollRect.verticalNormalizedPosition -= scrollValue;
        _scrollRect.verticalNormalizedPosition = Mathf.Clamp01(_scrollRect.verticalNormalizedPosition);//0~1で補間
    }
}

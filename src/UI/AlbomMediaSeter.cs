/*
 * Selectable holder of media that forwards selection to an assigned UnityAction.
 */
using Data;
using UnityEngine;
using UnityEngine.Events;

namespace UI
{
    public class AlbomMediaSeter : MonoBehaviour, ISelectable
    {
        public MediaData _mediaData;
        public UnityAction onSelected;
        public void OnSelected() => onSelected.Invoke();
    }
}

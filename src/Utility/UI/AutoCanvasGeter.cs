/*
 * In Awake, finds the canvas RectTransform when none was assigned in the inspector, taking it from
 * the nearest Canvas among this object's parents; subclasses that override Awake should call the
 * base method.
 */
using UnityEngine;

namespace Utility.UI
{

    [RequireComponent(typeof(RectTransform))]
    public class AutoCanvasGeter : MonoBehaviour
    {
        [SerializeField] protected RectTransform _canvas;

        protected virtual void Awake()
        {
            if (_canvas == null)
            {
                _canvas = GetComponentInParent<Canvas>().gameObject.GetComponent<RectTransform>();
            }
        }
    }
}

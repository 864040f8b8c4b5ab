/*
 * Every frame, sets this rect's sizeDelta to the target's rendered size, which equals this rect's
 * actual size only when its anchors do not stretch.
 */
using UnityEngine;

namespace Utility.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class SizeFolower : MonoBehaviour
    {
        [SerializeField] private RectTransform _target;

        private RectTransform _rectTf;

        void Awake()
        {
            _rectTf = GetComponent<RectTransform>();
        }

        void Update()
        {
            _rectTf.sizeDelta = _target.rect.size;

        }
    }
}

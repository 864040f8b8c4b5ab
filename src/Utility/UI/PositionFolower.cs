/*
 * Copies the target's anchoredPosition onto this rect every frame; because that value is relative
 * to anchors, the two rects line up on screen only when their parent and anchor setup match.
 */
using UnityEngine;

namespace Utility.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class PositionFolower : MonoBehaviour
    {
        [SerializeField] private RectTransform _target;

        private RectTransform _rectTf;

        void Awake()
        {
            _rectTf = GetComponent<RectTransform>();
        }

        void Update()
        {
            _rectTf.anchoredPosition = _target.anchoredPosition;

        }
    }
}

/*
 * Copies the target's width onto this rect every frame while keeping its own height, and can cap
 * the width at the width this rect had at Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Utility.UI
{

    [RequireComponent(typeof(RectTransform))]
    public class WidthFollower : MonoBehaviour
    {
        [SerializeField] private RectTransform _target;
        [SerializeField] private bool _useAutoClamper;


        private RectTransform _rectTf;
        private float _maxWidth;

        private void Awake()
        {
            _rectTf = transform as RectTransform;
        }

        private void Start()
        {
            if (_useAutoClamper)
            {
                // Example: a width of 300 at Start caps a 450-wide target at 300, while a 200-wide
                // target passes through unchanged; Awake runs before Start, so _rectTf is already
                // set here.
                _maxWidth = _rectTf.rect.width;
            }
        }


        private void Update()
        {
            var width = _target.rect.width;

            if(_useAutoClamper && width > _maxWidth)
            {
                width = _maxWidth;
            }

            _rectTf.sizeDelta = new Vector2(width, _rectTf.sizeDelta.y);
        }
    }
}

/*
 * Every frame, and in edit mode too, sets this rect's height to the sum of the target rects'
 * heights plus _offset, keeping its own width.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Utility.UI
{
    [ExecuteAlways]
    [RequireComponent(typeof(RectTransform))]
    public class HeightFollower : MonoBehaviour
    {
        [SerializeField] private RectTransform[] _target;
        [SerializeField] private float _offset;

        void Update()
        {
            var totalHeight = _target.Sum(rectTransform => rectTransform.rect.height);

            // The offset is added only when the sum is positive: heights of 40 and 60 with an
            // offset of 10 give 110, while zero-height targets or an empty array give 0.
            if(totalHeight > 0)
            {
                totalHeight += _offset;
            }

            (transform as RectTransform).sizeDelta = new Vector2((transform as RectTransform).sizeDelta.x ,totalHeight);
        }

    }
}

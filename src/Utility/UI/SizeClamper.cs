/*
 * Base for components that keep one RectTransform sized from another within a min-max range plus a
 * margin; AdjustSize runs at Start and then every frame.
 */
using UnityEngine;
using Utility.UI;

namespace Utility.UI
{
    public abstract class SizeClamper : MonoBehaviour
    {
        [SerializeField] protected RectTransform _object;
        [SerializeField] protected RectTransform _sizeReferenceObject;
        [SerializeField] protected float _margin;
        public MinMax _size;

        public abstract void AdjustSize();

        protected virtual void Start()
        {
            AdjustSize();
        }

        protected virtual void Update()
        {
            AdjustSize();
        }
    }
}

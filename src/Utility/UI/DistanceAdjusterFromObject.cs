/*
 * Base for components that hold _object at _distance from _pivotObject. Subclasses define
 * AdjustDistance, which runs once in Start and again every frame in Update.
 */
using UnityEngine;

namespace Utility.UI
{
    public abstract class DistanceAdjusterFromObject : MonoBehaviour
    {
        [SerializeField] protected RectTransform _object;
        [SerializeField] protected RectTransform _pivotObject;

        [SerializeField] protected float _distance;

        public abstract void AdjustDistance();

        protected virtual void Start()
        {
            AdjustDistance();
        }
        protected virtual void Update()
        {
            AdjustDistance();
        }
    }
}

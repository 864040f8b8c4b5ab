/*
 * Lets each object in the vertical distance adjusters choose which side is measured. GetY turns
 * that side into a y value so that subclasses compare like with like.
 */
using UnityEngine;
namespace Utility.UI
{
    public abstract class DistanceAdjusterFromObjectVertical : DistanceAdjusterFromObject
    {
        [SerializeField] protected VerticalSide _objectSide;
        [SerializeField] protected VerticalSide _pivotObjectSide;

        public abstract override void AdjustDistance();

        /// <summary>
        /// Pivot reads anchoredPosition.y, Top and Bottom come from the RectTransform extension
        /// methods, and any other enum value gives 0.
        /// </summary>
        protected float GetY(RectTransform rectTransform, VerticalSide side)
        {
            float value;

            switch (side)
            {
                case VerticalSide.Pivot:
                    value = rectTransform.anchoredPosition.y;
                    break;
                case VerticalSide.Top:
                    value = rectTransform.TopRelativeParent();
                    break;
                case VerticalSide.Bottom:
                    value = rectTransform.BottomRelativeParent();
                    break;
                default:
                    value = 0;
                    break;
            }

            return value;
        }
    }
}

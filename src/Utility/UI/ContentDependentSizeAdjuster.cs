/*
 * Base for components that resize a view from the sizes of listed children plus a margin,
 * recomputed by the subclass's Update.
 */
using UnityEngine;
using Utility.UI;

namespace Utility.UI
{
    public abstract class ContentDependentSizeAdjuster : MonoBehaviour
    {
        [SerializeField] protected RectTransform _view;
        [SerializeField] protected RectTransform[] _childs;
        [SerializeField] protected float _margin;

        protected abstract void Update();
    }
}

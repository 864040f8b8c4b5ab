/*
 * Once per frame after all Update calls, reads _this's anchored position and _mask's four edges
 * relative to its parent through RectTransform extension methods.
 */
using UnityEngine;

public class MaskResizer : MonoBehaviour
{
    [SerializeField] private RectTransform _this;
    [SerializeField] private RectTransform _parent;
    [SerializeField] private RectTransform _mask;
    [SerializeField] private Material _material;

    void LateUpdate()
    {
        Vector2 pos = _this.anchoredPosition;

        var left = _mask.LeftRelativeParent();
        var right = _mask.RightRelativeParent();

        var top = _mask.TopRelativeParent();
        var bottom = _mask.BottomRelativeParent();
    }
}

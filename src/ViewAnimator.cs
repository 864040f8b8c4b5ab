/*
 * Provides static DOTween animations that open or close a UI view. Opening snapshots the transform
 * state of each active child Graphic, then collapses all of them to one world point, small and
 * randomly rotated. It tweens them back together and finally reapplies the snapshots exactly.
 * Closing moves every child Graphic directly under the view, then shrinks and spins each one
 * toward a local target point. Both methods turn off UI input through PopUpManager and turn it
 * back on, then call the callback, only when their sequence completes.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

using Data.UI;

using DG.Tweening;

using UI;

public static class ViewAnimator
{
    /// <summary>
    /// The size a shrunk graphic aims for. The scale factor is this value divided by the graphic's
    /// larger rect side plus one.
    /// </summary>
    private static readonly float _scaleMaxSide = 10;
    /// <summary>
    /// A snapshot of a RectTransform. It adds scale, rotation and world position to the base
    /// properties. SetPropertys writes scale and rotation first, then lets the base write its own
    /// properties.
    /// </summary>
    private class RectTransformData : RectTransformPropertys
    {
        public Vector3 localScale;
        public Vector3 localEulerAngles;
        public Vector3 worldPos;

        public RectTransformData(RectTransform rectTransform) : base(rectTransform)
        {
            localScale = rectTransform.localScale;
            localEulerAngles = rectTransform.localEulerAngles;
            worldPos = rectTransform.position;
        }

        public override void SetPropertys(RectTransform rectTransform)
        {
            rectTransform.localScale = localScale;
            rectTransform.localEulerAngles = localEulerAngles;
            base.SetPropertys(rectTransform);
        }
    }

    public static void OpenViewWithCollectibleAnim(RectTransform view, Vector3 startWorldPos, UnityAction callback = null, bool keepInputFieldComplete = false)
    {
        PopUpManager.Instance.DisableUiInput();

        var durationScaleChange = 0.5f;
        var graphics = new LinkedList<Graphic>();
        var rectTransformDatas = new LinkedList<(RectTransform rectTransform, RectTransformData data)>();

        var sequence = DOTween.Sequence();
        SetForAll(view);

        // A depth-first walk that collects every active Graphic below the view, skipping inactive
        // children and their subtrees. The view's own Graphic is never collected because the walk
        // starts at its children. With keepInputFieldComplete set, a TMP_InputField's own graphic
        // is collected but its children are not, so the field flies in as one piece.
        void SetForAll(Transform parent)
        {
            foreach(Transform child in parent)
            {
                if(!child.gameObject.activeSelf) continue;
                
                if(child.TryGetComponent(out Graphic graphic))
                {
                    graphics.AddLast(graphic);
                }

                if(keepInputFieldComplete && child.GetComponent<TMP_InputField>() != null) continue;

                SetForAll(child);
            }
        }

        foreach (var graphic in graphics)
        {
            var graphicRectTf = graphic.gameObject.GetComponent<RectTransform>();
            // The snapshot is taken before anything changes so that onComplete can put back the
            // exact original layout.
            var rectTransformData = new RectTransformData(graphicRectTf);
            rectTransformDatas.AddLast((graphicRectTf, rectTransformData));

            // Set the graphic at the worldStartPos
            var scaleFactor = _scaleMaxSide / (Mathf.Max(graphicRectTf.rect.width, graphicRectTf.rect.height) + 1);
            graphicRectTf.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
            graphicRectTf.position = startWorldPos;
            graphicRectTf.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(-360, 360));

            var scaleTween = graphic.transform.DOScale(rectTransformData.localScale, durationScaleChange);
            // offsetMin and offsetMax have no shortcut tween here, so they are driven through
            // generic getter and setter lambdas.
            var offsetMinTween = DOTween.To(() => graphicRectTf.offsetMin, x => graphicRectTf.offsetMin = x, rectTransformData.offsetMin, durationScaleChange).SetUpdate(true);
            var offsetMaxTween = DOTween.To(() => graphicRectTf.offsetMax, x => graphicRectTf.offsetMax = x, rectTransformData.offsetMax, durationScaleChange).SetUpdate(true);
            var anchoredPosTween = graphicRectTf.DOAnchorPos(rectTransformData.anchoredPos, durationScaleChange);
            var rotateTween = graphic.transform.DORotate(rectTransformData.localEulerAngles, durationScaleChange, RotateMode.FastBeyond360);

            // Join starts every tween of every graphic at once, so the whole opening lasts 0.5 s
            // rather than 0.5 s per graphic.
            sequence.Join(scaleTween);
            sequence.Join(offsetMinTween);
            sequence.Join(offsetMaxTween);
            sequence.Join(anchoredPosTween);
            sequence.Join(rotateTween);
        }

        sequence.SetAutoKill(true);
        // The ease is set on the sequence, so it shapes the combined timeline.
        sequence.SetEase(Ease.InQuad);
        // This runs once, after all joined tweens finish, and it is the only place input is turned
        // back on.
        sequence.onComplete += () =>
        {
            // Restore the original layout of all graphics
            foreach (var (rectTransform, data) in rectTransformDatas)
            {
                data.SetPropertys(rectTransform);
            }
            
            PopUpManager.Instance.EnableUiInput();
            callback?.Invoke();
        };
        sequence.Play();
    }

    public static void CloseViewWithCollapsibleAnim(RectTransform view, Vector2 targetPos, UnityAction callback = null)
    {
        PopUpManager.Instance.DisableUiInput();

        var durationScaleChange = 0.5f;
        var rectTransform = view.GetComponent<RectTransform>();
        var graphics = view.gameObject.GetComponentsInChildren<UnityEngine.UI.Graphic>();
        var index = 0;
        // GetComponentsInChildren lists the view's own Graphic first when it has one. That Graphic
        // is hidden instead of animated, and the loop starts at index 1.
        if(graphics.Length > 0 && graphics[0].gameObject == view.gameObject)
        {
            graphics[0].enabled = false;
            index = 1;
        }

        var sequence = DOTween.Sequence();
        for(; index < graphics.Length; index++)
        {
            var graphic = graphics[index];
            // Reparenting puts every graphic in the view's local space, so DOLocalMove sends them
            // all to the same targetPos. The original hierarchy is not restored afterwards.
            graphic.transform.SetParent(view.transform);

            var graphicRectTf = graphic.gameObject.GetComponent<RectTransform>();
            var scaleFactor = _scaleMaxSide / (Mathf.Max(graphicRectTf.rect.width, graphicRectTf.rect.height) + 1);

            var scaleTween = graphic.transform.DOScale(new Vector2(scaleFactor, scaleFactor), durationScaleChange);
            var moveTween = graphicRectTf.DOLocalMove(targetPos, durationScaleChange);
            // A random spin of up to 280 degrees either way. FastBeyond360 animates the full turn
            // instead of wrapping it.
            var rotateTween = graphic.transform.DORotate(new Vector3(0, 0, UnityEngine.Random.Range(-280, 280)), durationScaleChange, RotateMode.FastBeyond360);

            sequence.Join(scaleTween);
            sequence.Join(moveTween);
            sequence.Join(rotateTween);
        }

        sequence.SetAutoKill(true);
        sequence.SetEase(Ease.InQuad);
        // Nothing is restored on completion. What happens to the collapsed view is left to the
        // callback.
        sequence.onComplete += () =>
        {
            PopUpManager.Instance.EnableUiInput();
            callback?.Invoke();
        };
        sequence.Play();
    }
}

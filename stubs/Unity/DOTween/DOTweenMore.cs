// Stand-in for more of DOTween as the project calls it: Restart, an AnimationCurve as ease,
// SetUpdate(UpdateType), and the shortcuts of the DOTween modules for transforms, rect
// transforms, cameras and materials.
using UnityEngine;

namespace DG.Tweening
{
    public enum UpdateType { Normal, Fixed }
    public enum AxisConstraint { None }

    public static class TweenMoreExtensions
    {
        /// <summary>Goes back to the start values captured when the tween first ran, and plays.
        /// A sequence rewinds the tweens that start at its beginning.</summary>
        public static void Restart(this Tween tween)
        {
            if (!tween.Active) return;
            tween.Goto(0);
            tween.Playing = true;
        }

        /// <summary>The curve maps the tween's elapsed fraction (0 to 1) to its progress.</summary>
        public static T SetEase<T>(this T tween, AnimationCurve animCurve) where T : Tween { tween.EaseCurve = animCurve; return tween; }

        /// <summary>Every update type advances the tween in the frame's update, by the frame's time.</summary>
        public static T SetUpdate<T>(this T tween, UpdateType updateType) where T : Tween => tween;
    }

    public static class ShortcutMoreExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To(() => target.position, x => target.position = x, endValue, duration);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            DOTween.To(() => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue, duration);

        /// <summary>Turns through the Euler angles as given, so FastBeyond360 may make whole turns.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.To(() => target.localEulerAngles, x => target.localEulerAngles = x, endValue, duration);

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration) =>
            DOTween.To(() => target.rotation, x => target.rotation = x, endValue, duration, Quaternion.SlerpUnclamped);

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration) =>
            DOTween.To(() => target.localRotation, x => target.localRotation = x, endValue, duration, Quaternion.SlerpUnclamped);

        /// <summary>Turns the transform to face towards, from where it is when the tween is made.</summary>
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint, Vector3 up) =>
            target.DORotateQuaternion(Quaternion.LookRotation(towards - target.position, up), duration);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            DOTween.To(() => target.anchoredPosition.y, y => { var p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration) =>
            DOTween.To(() => target.sizeDelta, x => target.sizeDelta = x, endValue, duration);

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration) =>
            DOTween.To(() => target.fieldOfView, x => target.fieldOfView = x, endValue, duration);

        /// <summary>Tweens the material's main color ("_Color").</summary>
        public static Tweener DOColor(this Material target, Color endValue, float duration) =>
            DOTween.To(() => target.GetColor("_Color"), x => target.SetColor("_Color", x), endValue, duration);

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration) =>
            DOTween.To(() => target.GetFloat(property), x => target.SetFloat(property, x), endValue, duration);
    }
}

// Stand-in for the DOTween tweening plug-in: tweens and sequences that move values over the
// frames of the player loop, with their eases and callbacks, and the shortcuts the project calls.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);

    /// <summary>
    /// Only Linear and three quadratic eases exist in this stub. DOTween's Ease enum has many more,
    /// such as the sine, cubic, elastic and bounce families, so members after Linear have other
    /// numbers here than in DOTween.
    /// </summary>
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutQuad }
    public enum AutoPlay { None, AutoPlaySequences, AutoPlayTweeners, All }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        public TweenCallback onKill;
        public TweenCallback onUpdate;

        internal float Duration;
        internal Ease Ease = Ease.OutQuad;
        internal AnimationCurve EaseCurve;
        internal bool AutoKill = true;
        internal bool IgnoreTimeScale;
        internal bool Playing = true;
        internal bool Active = true;
        internal bool InSequence;
        private float _elapsed;

        protected Tween(float duration)
        {
            Duration = duration;
            DOTween.Add(this);
            Playing = DOTween.defaultAutoPlay == AutoPlay.All
                || DOTween.defaultAutoPlay == (this is Sequence ? AutoPlay.AutoPlaySequences : AutoPlay.AutoPlayTweeners);
        }

        internal float Elapsed => _elapsed;

        /// <summary>
        /// Moves the tween to the given time from its start and applies the eased value.
        /// </summary>
        internal void Goto(float time)
        {
            _elapsed = Mathf.Clamp(time, 0, Duration);
            Apply(Duration <= 0 ? 1 : EaseCurve != null ? EaseCurve.Evaluate(_elapsed / Duration) : Evaluate(Ease, _elapsed / Duration));
            onUpdate?.Invoke();
        }

        internal abstract void Apply(float progress);
        internal virtual void Rewound() { }

        internal bool IsComplete => _elapsed >= Duration;

        internal static float Evaluate(Ease ease, float t) => ease switch
        {
            Ease.InQuad => t * t,
            Ease.OutQuad => t * (2 - t),
            Ease.InOutQuad => t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t),
            _ => t
        };

        public bool IsPlaying() => Active && Playing && !IsComplete;
        internal void DoKill(bool complete)
        {
            if (!Active)
                return;
            if (complete && !IsComplete)
            {
                Goto(Duration);
                onComplete?.Invoke();
            }
            Active = false;
            DOTween.Remove(this);
            onKill?.Invoke();
        }

        public void Complete()
        {
            if (!Active || IsComplete)
                return;
            Goto(Duration);
            Finish();
        }

        internal void Finish()
        {
            onComplete?.Invoke();
            if (AutoKill)
                DoKill(false);
        }
    }

    public class Tweener : Tween
    {
        private readonly Action _capture;
        private readonly Action<float> _apply;
        private bool _started;

        internal Tweener(float duration, Action capture, Action<float> apply) : base(duration)
        {
            _capture = capture;
            _apply = apply;
        }

        internal override void Apply(float progress)
        {
            // Start values are read when the tween first runs, as the real plug-in does.
            if (!_started)
            {
                _started = true;
                _capture();
            }
            _apply(progress);
        }

        internal override void Rewound() => _started = false;
    }

    public class Sequence : Tween
    {
        private readonly List<(float start, Tween tween)> _items = new();
        private float _lastStart;

        internal Sequence() : base(0)
        {
            Ease = Ease.Linear;
        }

        public Sequence Append(Tween tween) => Insert(Duration, tween);
        public Sequence Join(Tween tween) => Insert(_lastStart, tween);

        public Sequence Insert(float atPosition, Tween tween)
        {
            tween.InSequence = true;
            DOTween.Remove(tween);
            _items.Add((atPosition, tween));
            _lastStart = atPosition;
            Duration = Mathf.Max(Duration, atPosition + tween.Duration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            _lastStart = Duration;
            Duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            var at = Duration;
            return Insert(at, new Tweener(0, () => { }, _ => callback()));
        }

        internal override void Apply(float progress)
        {
            var time = progress * Duration;
            foreach (var (start, tween) in _items)
            {
                if (time < start || !tween.Active)
                    continue;
                var wasComplete = tween.IsComplete && tween.Elapsed > 0;
                tween.Goto(time - start);
                if (tween.IsComplete && !wasComplete)
                    tween.onComplete?.Invoke();
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new();
        private static DOTweenComponent _runner;

        /// <summary>
        /// Whether new tweens play at once; the project's DOTweenSettings asset (Resources) sets it.
        /// </summary>
        public static AutoPlay defaultAutoPlay = AutoPlay.All;

        static DOTween()
        {
            // Settings are read from the asset file on disk as JSON when the DOTween class is
            // first touched, and only defaultAutoPlay is taken from it. DOTween instead loads its
            // DOTweenSettings asset through Resources at initialization and applies all of its
            // settings.
            var settings = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets/Resources/DOTweenSettings.asset");
            if (File.Exists(settings))
                JsonConvert.PopulateObject(File.ReadAllText(settings), new Settings());
        }

        private class Settings
        {
            public AutoPlay defaultAutoPlay { set => DOTween.defaultAutoPlay = value; }
        }

        /// <summary>
        /// Takes no options and returns nothing; it only creates the hidden, persistent updater
        /// object once. DOTween's Init takes recycling, safe-mode and log settings and returns an
        /// object for setting capacities.
        /// </summary>
        public static void Init()
        {
            if (_runner != null)
                return;
            var runner = new GameObject("[DOTween]");
            _runner = runner.AddComponent<DOTweenComponent>();
            UnityEngine.Object.DontDestroyOnLoad(runner);
        }

        /// <summary>
        /// Only grows the list of live tweens. DOTween sets the maximum sizes of its tweener and
        /// sequence pools.
        /// </summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity) => _tweens.Capacity = Math.Max(_tweens.Capacity, tweenersCapacity + sequencesCapacity);

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            To(getter, setter, endValue, duration, Vector2.LerpUnclamped);
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            To(getter, setter, endValue, duration, Vector3.LerpUnclamped);
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            To(getter, setter, endValue, duration, Mathf.LerpUnclamped);
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            To(getter, setter, endValue, duration, Color.LerpUnclamped);

        internal static Tweener To<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T start = default;
            return new Tweener(duration, () => start = getter(), p => setter(lerp(start, endValue, p)));
        }

        internal static void Add(Tween tween)
        {
            Init();
            _tweens.Add(tween);
        }

        internal static void Remove(Tween tween) => _tweens.Remove(tween);

        internal static void Update()
        {
            foreach (var tween in _tweens.ToArray())
            {
                if (!tween.Active || !tween.Playing || tween.InSequence)
                    continue;
                tween.Goto(tween.Elapsed + (tween.IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime));
                if (tween.IsComplete)
                {
                    tween.Playing = false;
                    tween.Finish();
                }
            }
        }
    }

    /// <summary>
    /// The hidden object whose Update advances every tween once a frame.
    /// </summary>
    public class DOTweenComponent : MonoBehaviour
    {
        private void Update() => DOTween.Update();
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>As DOTween's extensions: a null tween is not active, and killing it does nothing.</summary>
        public static bool IsActive(this Tween tween) => tween != null && tween.Active;
        public static void Kill(this Tween tween, bool complete = false) => tween?.DoKill(complete);
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween { tween.Ease = ease; return tween; }
        public static T SetAutoKill<T>(this T tween, bool autoKill = true) where T : Tween { tween.AutoKill = autoKill; return tween; }
        public static T SetUpdate<T>(this T tween, bool isIndependentUpdate) where T : Tween { tween.IgnoreTimeScale = isIndependentUpdate; return tween; }
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween { tween.onComplete = action; return tween; }
        public static T OnUpdate<T>(this T tween, TweenCallback action) where T : Tween { tween.onUpdate = action; return tween; }
        public static T OnKill<T>(this T tween, TweenCallback action) where T : Tween { tween.onKill = action; return tween; }
        public static T Play<T>(this T tween) where T : Tween { tween.Playing = true; return tween; }
        public static T Pause<T>(this T tween) where T : Tween { tween.Playing = false; return tween; }
    }
}

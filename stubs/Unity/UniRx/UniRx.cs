// Stand-in for UniRx (Reactive Extensions for Unity) as the project calls it, on System.Reactive:
// Observable.EveryUpdate (one value a frame from the player loop, on the main thread), Where,
// Subscribe, CompositeDisposable, Disposable.Create, and AddTo, which disposes with a
// CompositeDisposable or when a component's object is destroyed.
using System;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        /// <summary>The frame count since subscribing, raised every frame after the behaviours' Update.
        /// An exception in a subscriber is logged and ends that subscription only.</summary>
        public static IObservable<long> EveryUpdate() => Rx.Create<long>(observer =>
        {
            long frame = 0;
            Action tick = null;
            tick = () =>
            {
                try { observer.OnNext(frame++); }
                catch (Exception e) { PlayerLoopRunner.Updating -= tick; Debug.LogException(e); }
            };
            PlayerLoopRunner.Updating += tick;
            return () => PlayerLoopRunner.Updating -= tick;
        });

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
    }

    public static class ObservableExtensions
    {
        // onError is optional so that in a file that also imports System, System.Reactive's
        // Subscribe(onNext) is the better overload rather than an ambiguous one; both do the same.
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError = null) =>
            onError == null ? System.ObservableExtensions.Subscribe(source, onNext) : System.ObservableExtensions.Subscribe(source, onNext, onError);
    }

    public sealed class CompositeDisposable : IDisposable
    {
        readonly System.Reactive.Disposables.CompositeDisposable _items = new System.Reactive.Disposables.CompositeDisposable();
        public void Add(IDisposable item) => _items.Add(item);
        public void Dispose() => _items.Dispose();
    }

    public static class Disposable
    {
        /// <summary>Runs the action once, when disposed.</summary>
        public static IDisposable Create(Action dispose) => System.Reactive.Disposables.Disposable.Create(dispose);
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, CompositeDisposable container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        /// <summary>Disposes when the component's object is destroyed.</summary>
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            var trigger = component.GetComponent<ObservableDestroyTrigger>() ?? component.gameObject.AddComponent<ObservableDestroyTrigger>();
            trigger.Disposables.Add(disposable);
            return disposable;
        }
    }

    /// <summary>Added to an object by AddTo: disposes what was added when the object is destroyed.</summary>
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        internal readonly CompositeDisposable Disposables = new CompositeDisposable();
        private void OnDestroy() => Disposables.Dispose();
    }
}

// Stand-in for UniRx.Triggers as the project calls it: a component's trigger messages
// (OnTriggerEnter, OnTriggerExit with the other Collider) as observables.
using System;
using System.Reactive.Subjects;
using UnityEngine;

namespace UniRx.Triggers
{
    /// <summary>Added to the object by the first OnTrigger...AsObservable call; receives its trigger messages.</summary>
    public class ObservableTriggerTrigger : MonoBehaviour
    {
        internal readonly Subject<Collider> Enter = new Subject<Collider>(), Exit = new Subject<Collider>();
        private void OnTriggerEnter(Collider other) => Enter.OnNext(other);
        private void OnTriggerExit(Collider other) => Exit.OnNext(other);
        private void OnDestroy() { Enter.OnCompleted(); Exit.OnCompleted(); }
    }

    public static class ObservableTriggerExtensions
    {
        public static IObservable<Collider> OnTriggerEnterAsObservable(this Component component) => Trigger(component).Enter;
        public static IObservable<Collider> OnTriggerExitAsObservable(this Component component) => Trigger(component).Exit;

        static ObservableTriggerTrigger Trigger(Component component) =>
            component.GetComponent<ObservableTriggerTrigger>() ?? component.gameObject.AddComponent<ObservableTriggerTrigger>();
    }
}

// Replacement of UniRx: the triggers, components that turn an object's engine messages into observables.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    /// <summary>
    /// Each trigger creates its subjects only when first asked and completes them in OnDestroy; the
    /// extensions below add the needed trigger on first use.
    /// </summary>
    public class ObservableUpdateTrigger : MonoBehaviour
    {
        Subject<Unit> update;

        public IObservable<Unit> UpdateAsObservable() => update ??= new Subject<Unit>();
        void Update() => update?.OnNext(Unit.Default);
        void OnDestroy() => update?.OnCompleted();
    }

    public class ObservableTrigger2DTrigger : MonoBehaviour
    {
        Subject<Collider2D> enter, stay, exit;

        public IObservable<Collider2D> OnTriggerEnter2DAsObservable() => enter ??= new Subject<Collider2D>();
        public IObservable<Collider2D> OnTriggerStay2DAsObservable() => stay ??= new Subject<Collider2D>();
        public IObservable<Collider2D> OnTriggerExit2DAsObservable() => exit ??= new Subject<Collider2D>();
        void OnTriggerEnter2D(Collider2D other) => enter?.OnNext(other);
        void OnTriggerStay2D(Collider2D other) => stay?.OnNext(other);
        void OnTriggerExit2D(Collider2D other) => exit?.OnNext(other);

        void OnDestroy()
        {
            enter?.OnCompleted();
            stay?.OnCompleted();
            exit?.OnCompleted();
        }
    }

    public class ObservableDestroyTrigger : MonoBehaviour
    {
        readonly Subject<Unit> destroyed = new Subject<Unit>();
        bool called;

        public IObservable<Unit> OnDestroyAsObservable()
            => called ? System.Reactive.Linq.Observable.Return(Unit.Default) : destroyed;

        void OnDestroy()
        {
            called = true;
            destroyed.OnNext(Unit.Default);
            destroyed.OnCompleted();
        }
    }

    public static class ObservableTriggerExtensions
    {
        /// <summary>
        /// A null component throws here, unlike UniRx, which returns an empty observable.
        /// </summary>
        public static IObservable<Unit> UpdateAsObservable(this Component component) => Get<ObservableUpdateTrigger>(component.gameObject).UpdateAsObservable();
        public static IObservable<Collider2D> OnTriggerEnter2DAsObservable(this Component component) => component.gameObject.OnTriggerEnter2DAsObservable();
        public static IObservable<Collider2D> OnTriggerStay2DAsObservable(this Component component) => component.gameObject.OnTriggerStay2DAsObservable();
        public static IObservable<Collider2D> OnTriggerExit2DAsObservable(this Component component) => Get<ObservableTrigger2DTrigger>(component.gameObject).OnTriggerExit2DAsObservable();
        public static IObservable<Collider2D> OnTriggerEnter2DAsObservable(this GameObject gameObject) => Get<ObservableTrigger2DTrigger>(gameObject).OnTriggerEnter2DAsObservable();
        public static IObservable<Collider2D> OnTriggerStay2DAsObservable(this GameObject gameObject) => Get<ObservableTrigger2DTrigger>(gameObject).OnTriggerStay2DAsObservable();
        public static IObservable<Unit> OnDestroyAsObservable(this GameObject gameObject) => Get<ObservableDestroyTrigger>(gameObject).OnDestroyAsObservable();

        static T Get<T>(GameObject gameObject) where T : Component => gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>();
    }
}

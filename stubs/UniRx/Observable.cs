// Replacement of UniRx: its operators, handed on to System.Reactive, and its own parts that run on the engine
// stand-in's frame loop and clock (ThrottleFrame, Timer, AddTo, the UI events).
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    /// <summary>
    /// The frame and clock parts share one MainThreadDispatcher, made on first use and kept across
    /// scenes. ThrottleFrame queues a callback keyed by frame number, and Timer goes through that
    /// object's scheduler into its timer list. Both run only from that object's Update, so they
    /// move on only as frames are stepped.
    /// </summary>
    public static class Observable
    {
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.Where(source, predicate);
        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector) => Rx.Select(source, selector);
        public static IObservable<T> Skip<T>(this IObservable<T> source, int count) => Rx.Skip(source, count);
        public static IObservable<T> First<T>(this IObservable<T> source) => Rx.FirstAsync(source);
        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.FirstAsync(source, predicate);
        public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other) => Rx.TakeUntil(source, other);
        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source) => Rx.DistinctUntilChanged(source);

        /// <summary>Emits once after dueTime on the game clock.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, MainThreadDispatcher.Scheduler);

        /// <summary>Emits the latest value once frameCount frames have passed without another.</summary>
        public static IObservable<T> ThrottleFrame<T>(this IObservable<T> source, int frameCount)
            => Rx.Create<T>(observer =>
            {
                int latest = 0;
                var subscription = source.Subscribe(value =>
                {
                    int mine = ++latest;
                    MainThreadDispatcher.AfterFrames(frameCount, () => { if (mine == latest) observer.OnNext(value); });
                }, observer.OnError, observer.OnCompleted);
                return Disposable.Create(() => { latest = -1; subscription.Dispose(); });
            });
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes the subscription when the object is destroyed.</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (!gameObject) disposable.Dispose();
            else gameObject.OnDestroyAsObservable().Subscribe(_ => disposable.Dispose());
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable => disposable.AddTo(component ? component.gameObject : null);
    }

    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button) => new EventObservable<Unit>(o =>
        {
            UnityAction call = () => o.OnNext(Unit.Default);
            button.onClick.AddListener(call);
            return () => button.onClick.RemoveListener(call);
        });

        /// <summary>Emits the slider's value at once, then each change.</summary>
        public static IObservable<float> OnValueChangedAsObservable(this Slider slider) => new EventObservable<float>(o =>
        {
            o.OnNext(slider.value);
            UnityAction<float> call = o.OnNext;
            slider.onValueChanged.AddListener(call);
            return () => slider.onValueChanged.RemoveListener(call);
        });

        sealed class EventObservable<T> : IObservable<T>
        {
            readonly Func<IObserver<T>, Action> listen;

            public EventObservable(Func<IObserver<T>, Action> listen) => this.listen = listen;
            public IDisposable Subscribe(IObserver<T> observer) => Disposable.Create(listen(observer));
        }
    }

    /// <summary>A hidden object kept across scenes whose Update runs the frame counts and the clock's timers, as UniRx's own does.</summary>
    public class MainThreadDispatcher : MonoBehaviour
    {
        static MainThreadDispatcher instance;
        readonly List<(int frame, Action run)> frames = new List<(int, Action)>();
        readonly List<(double time, Action run)> timers = new List<(double, Action)>();

        internal static IScheduler Scheduler { get; } = new FrameScheduler();

        static MainThreadDispatcher Instance
        {
            get
            {
                if (!instance)
                {
                    var go = new GameObject("MainThreadDispatcher");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<MainThreadDispatcher>();
                }
                return instance;
            }
        }

        internal static void AfterFrames(int count, Action run) => Instance.frames.Add((Time.frameCount + count, run));

        void Update()
        {
            foreach (var due in frames.FindAll(f => f.frame <= Time.frameCount))
            {
                frames.Remove(due);
                due.run();
            }
            foreach (var due in timers.FindAll(t => t.time <= Time.time))
            {
                timers.Remove(due);
                due.run();
            }
        }

        sealed class FrameScheduler : IScheduler
        {
            public DateTimeOffset Now => DateTimeOffset.UnixEpoch.AddSeconds(Time.time);

            public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action) => Schedule(state, TimeSpan.Zero, action);

            public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
                => Schedule(state, dueTime - Now, action);

            public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
            {
                var cancel = new BooleanDisposable();
                Instance.timers.Add((Time.time + dueTime.TotalSeconds, () => { if (!cancel.IsDisposed) action(this, state); }));
                return cancel;
            }
        }
    }
}

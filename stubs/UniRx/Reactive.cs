// Replacement of UniRx: its own reactive types, on the one game thread.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using System.Reactive.Subjects;

namespace UniRx
{
    public struct Unit : IEquatable<Unit>
    {
        public static Unit Default => default;
        public bool Equals(Unit other) => true;
        public override bool Equals(object obj) => obj is Unit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";
    }

    /// <summary>UniRx's Subject, handed on to System.Reactive's.</summary>
    public sealed class Subject<T> : ISubject<T>
    {
        readonly System.Reactive.Subjects.Subject<T> inner = new System.Reactive.Subjects.Subject<T>();

        public void OnNext(T value) => inner.OnNext(value);
        public void OnError(Exception error) => inner.OnError(error);
        public void OnCompleted() => inner.OnCompleted();
        public IDisposable Subscribe(IObserver<T> observer) => inner.Subscribe(observer);
    }

    /// <summary>
    /// A value that emits itself to a new subscriber, then each change to a different value. Observers are kept in a
    /// list that a notification walks as it stands, so one that subscribes during a notification receives it too.
    /// </summary>
    public class ReactiveProperty<T> : IObservable<T>
    {
        sealed class Node
        {
            public IObserver<T> observer;
            public Node previous, next;
            public bool removed;
        }

        T value;
        Node first, last;

        public ReactiveProperty() : this(default(T)) { }
        public ReactiveProperty(T initialValue) => value = initialValue;

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;
                this.value = value;
                for (var node = first; node != null; node = node.next) node.observer.OnNext(value);
            }
        }

        /// <summary>An error in the first emission is logged and leaves the observer unsubscribed.</summary>
        public IDisposable Subscribe(IObserver<T> observer)
        {
            try { observer.OnNext(value); }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                return Disposable.Empty;
            }
            var node = new Node { observer = observer, previous = last };
            if (last == null) first = node; else last.next = node;
            last = node;
            return Disposable.Create(() =>
            {
                if (node.removed) return;
                node.removed = true;
                if (node.previous != null) node.previous.next = node.next; else if (first == node) first = node.next;
                if (node.next != null) node.next.previous = node.previous; else if (last == node) last = node.previous;
            });
        }

        public override string ToString() => value?.ToString() ?? "null";
    }

    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty(int initialValue) : base(initialValue) { }
    }

    public struct CollectionRemoveEvent<T>
    {
        public int Index { get; }
        public T Value { get; }

        public CollectionRemoveEvent(int index, T value)
        {
            Index = index;
            Value = value;
        }
    }

    /// <summary>A list that reports removals and count changes; it starts as a copy of the given list.</summary>
    public class ReactiveCollection<T> : Collection<T>
    {
        Subject<CollectionRemoveEvent<T>> removed;
        Subject<int> countChanged;

        public ReactiveCollection(List<T> list) : base(new List<T>(list)) { }

        public IObservable<CollectionRemoveEvent<T>> ObserveRemove() => removed ??= new Subject<CollectionRemoveEvent<T>>();
        public IObservable<int> ObserveCountChanged() => countChanged ??= new Subject<int>();

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            countChanged?.OnNext(Count);
        }

        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);
            removed?.OnNext(new CollectionRemoveEvent<T>(index, item));
            countChanged?.OnNext(Count);
        }

        protected override void ClearItems()
        {
            int before = Count;
            base.ClearItems();
            if (before > 0) countChanged?.OnNext(Count);
        }
    }

    /// <summary>Works on the dictionary it is given, not on a copy.</summary>
    public class ReactiveDictionary<TKey, TValue>
    {
        readonly Dictionary<TKey, TValue> inner;

        public ReactiveDictionary(Dictionary<TKey, TValue> innerDictionary) => inner = innerDictionary;

        public TValue this[TKey key] { get => inner[key]; set => inner[key] = value; }
        public Dictionary<TKey, TValue>.KeyCollection Keys => inner.Keys;
        public bool ContainsKey(TKey key) => inner.ContainsKey(key);
    }
}

namespace UniRx.Diagnostics
{
    /// <summary>src/ imports this namespace and uses nothing of it.</summary>
    static class Unused { }
}

// Stand-in for UniRx: ReactiveProperty, Observable.Interval on the engine's frames, Subscribe and
// TakeUntilDestroy.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public class ReactiveProperty<T> : IObservable<T>
    {
        readonly List<IObserver<T>> observers = new List<IObserver<T>>();
        T current;

        public ReactiveProperty() { }

        public ReactiveProperty(T initialValue) => current = initialValue;

        /// <summary>Observers hear only real changes.</summary>
        public T Value
        {
            get => current;
            set
            {
                if (EqualityComparer<T>.Default.Equals(current, value)) return;
                current = value;
                foreach (var observer in observers.ToArray()) observer.OnNext(value);
            }
        }

        /// <summary>A new observer gets the current value at once.</summary>
        public IDisposable Subscribe(IObserver<T> observer)
        {
            observers.Add(observer);
            observer.OnNext(current);
            return new Subscription(() => observers.Remove(observer));
        }
    }

    public static class Observable
    {
        /// <summary>Ticks 0, 1, 2, ... once per period of the engine's clock.</summary>
        public static IObservable<long> Interval(TimeSpan period) => new Source<long>(observer =>
        {
            var stopped = false;
            long count = 0;
            var next = Time.time + (float)period.TotalSeconds;
            Engine.Tick(() =>
            {
                if (stopped) return false;
                if (Time.time + 1e-5f >= next)
                {
                    next += (float)period.TotalSeconds;
                    observer.OnNext(count++);
                }
                return true;
            });
            return new Subscription(() => stopped = true);
        });

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => source.Subscribe(new Observer<T>(onNext));

        /// <summary>Ends the subscriptions when the object is destroyed.</summary>
        public static IObservable<T> TakeUntilDestroy<T>(this IObservable<T> source, GameObject target) => new Source<T>(observer =>
        {
            var subscription = source.Subscribe(observer);
            target.destroyedCallbacks += subscription.Dispose;
            return subscription;
        });
    }

    sealed class Source<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;

        public Source(Func<IObserver<T>, IDisposable> subscribe) => this.subscribe = subscribe;

        public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer);
    }

    sealed class Observer<T> : IObserver<T>
    {
        readonly Action<T> onNext;

        public Observer(Action<T> onNext) => this.onNext = onNext;

        public void OnNext(T value) => onNext(value);
        public void OnError(Exception error) => throw error;
        public void OnCompleted() { }
    }

    sealed class Subscription : IDisposable
    {
        Action dispose;

        public Subscription(Action dispose) => this.dispose = dispose;

        public void Dispose()
        {
            dispose?.Invoke();
            dispose = null;
        }
    }
}

namespace Unity.Linq
{
    public static class GameObjectExtensions
    {
        /// <summary>The direct children, in hierarchy order.</summary>
        public static IEnumerable<GameObject> Children(this GameObject origin)
        {
            foreach (var child in origin.transform.children.ToArray()) yield return child.gameObject;
        }
    }
}

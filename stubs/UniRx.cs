// Stand-in of UniRx (namespace UniRx): reactive properties, one-value and error observables,
// Subscribe with an action (and one for errors), CatchIgnore, and AddTo, which ends a subscription
// with its GameObject or hands it to a collection.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace UniRx
{
    internal sealed class Observer<T> : IObserver<T>
    {
        private readonly Action<T> onNext;
        private readonly Action<Exception> onError;
        private readonly Action onCompleted;

        public Observer(Action<T> onNext, Action<Exception> onError, Action onCompleted)
        {
            this.onNext = onNext;
            this.onError = onError;
            this.onCompleted = onCompleted;
        }

        public void OnNext(T value) => onNext(value);
        public void OnError(Exception error) => onError(error);
        public void OnCompleted() => onCompleted?.Invoke();
    }

    internal sealed class Disposable : IDisposable
    {
        private Action dispose;

        public Disposable(Action dispose)
        {
            this.dispose = dispose;
        }

        public void Dispose()
        {
            dispose?.Invoke();
            dispose = null;
        }
    }

    internal sealed class AnonymousObservable<T> : IObservable<T>
    {
        private readonly Func<IObserver<T>, IDisposable> subscribe;

        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe)
        {
            this.subscribe = subscribe;
        }

        public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer);
    }

    /// <summary>
    /// A subscriber gets the current value at once, then each change.
    /// </summary>
    public class ReactiveProperty<T> : IObservable<T>
    {
        private T value;
        private readonly List<IObserver<T>> observers = new List<IObserver<T>>();

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
        }

        public T Value
        {
            get => value;
            set
            {
                if (!EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    SetValueAndForceNotify(value);
                }
            }
        }

        public void SetValueAndForceNotify(T value)
        {
            this.value = value;
            foreach (var o in observers.ToArray())
            {
                o.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observers.Add(observer);
            observer.OnNext(value);
            return new Disposable(() => observers.Remove(observer));
        }

        public override string ToString() => value == null ? "(null)" : value.ToString();
    }

    public static class Observable
    {
        public static IObservable<T> Return<T>(T value) => new AnonymousObservable<T>(o =>
        {
            o.OnNext(value);
            o.OnCompleted();
            return new Disposable(null);
        });

        public static IObservable<T> Throw<T>(Exception error) => new AnonymousObservable<T>(o =>
        {
            o.OnError(error);
            return new Disposable(null);
        });
    }

    public static class ObservableExtensions
    {
        /// <summary>
        /// An error that reaches this subscriber is thrown, as in UniRx.
        /// </summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) =>
            source.Subscribe(new Observer<T>(onNext, e => ExceptionDispatchInfo.Capture(e).Throw(), null));

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) =>
            source.Subscribe(new Observer<T>(onNext, onError, null));

        /// <summary>
        /// An error ends the stream silently.
        /// </summary>
        public static IObservable<T> CatchIgnore<T>(this IObservable<T> source) =>
            new AnonymousObservable<T>(o => source.Subscribe(new Observer<T>(o.OnNext, e => o.OnCompleted(), o.OnCompleted)));
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            // A null component throws a NullReferenceException here, whereas UniRx disposes the
            // subscription at once and returns it.
            var trigger = component.GetComponent<ObservableDestroyTrigger>() ?? component.gameObject.AddComponent<ObservableDestroyTrigger>();
            trigger.disposables.Add(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }
    }

    /// <summary>
    /// Disposes what was added to its GameObject when that object is destroyed.
    /// </summary>
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        /// <summary>
        /// Anything added after OnDestroy has run is only listed and never disposed in this stub,
        /// whereas UniRx's trigger disposes it at once.
        /// </summary>
        internal readonly List<IDisposable> disposables = new List<IDisposable>();

        void OnDestroy()
        {
            foreach (var d in disposables)
            {
                d.Dispose();
            }
            disposables.Clear();
        }
    }
}

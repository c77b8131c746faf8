// Stand-in for the UniRx reactive extensions library (not available here): Observable.Timer on the engine's frames and Subscribe with an action.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public static class Observable
    {
        /// <summary>Emits 0 and completes on the first frame after dueTime has passed in scaled time.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime) => new TimerObservable((float) dueTime.TotalSeconds);

        private sealed class TimerObservable : IObservable<long>
        {
            private readonly float _dueTime;

            public TimerObservable(float dueTime) => _dueTime = dueTime;

            public IDisposable Subscribe(IObserver<long> observer) => FrameTimer.Start(_dueTime, () =>
            {
                observer.OnNext(0);
                observer.OnCompleted();
            });
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) =>
            source.Subscribe(new ActionObserver<T>(onNext));

        private sealed class ActionObserver<T> : IObserver<T>
        {
            private readonly Action<T> _onNext;
            public ActionObserver(Action<T> onNext) => _onNext = onNext;
            public void OnNext(T value) => _onNext(value);
            public void OnError(Exception error) => throw error;
            public void OnCompleted() { }
        }
    }

    /// <summary>Pending timers, counted down by Time.deltaTime once a frame; Dispose takes one out.</summary>
    internal sealed class FrameTimer : IDisposable
    {
        private static readonly List<FrameTimer> Timers = new List<FrameTimer>();
        private float _remaining;
        private readonly Action _fire;

        static FrameTimer()
        {
            Engine.Updated += Update;
            Engine.Resetting += Timers.Clear;
        }

        private FrameTimer(float dueTime, Action fire)
        {
            _remaining = dueTime;
            _fire = fire;
        }

        public static FrameTimer Start(float dueTime, Action fire)
        {
            var timer = new FrameTimer(dueTime, fire);
            Timers.Add(timer);
            return timer;
        }

        public void Dispose() => Timers.Remove(this);

        private static void Update()
        {
            foreach (var timer in Timers.ToArray())
            {
                // Skips a timer disposed by an earlier callback of this frame.
                if (!Timers.Contains(timer)) continue;
                timer._remaining -= Time.deltaTime;
                if (timer._remaining > 1e-5f) continue;
                Timers.Remove(timer);
                try { timer._fire(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}

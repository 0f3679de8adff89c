// Replacement for UniRx: the Observable factories and operators the game calls, Subscribe(onNext), MainThreadDispatcher, and the per-frame driver behind the frame- and time-based operators.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UniRx
{
    /// <summary>
    /// Frame- and time-based operators tick here, once per frame on EngineHost.Updating (after the Update messages).
    /// It lives on a hidden DontDestroyOnLoad GameObject, like UniRx's dispatcher: when that object is destroyed
    /// (EngineHost.Reset, test teardown) every pending timer and frame operator stops. A tick that throws is logged with
    /// Debug.LogException and not passed to the frame loop; the job then goes on or stops as its keepOnError says.
    /// </summary>
    internal sealed class FrameDriver : MonoBehaviour
    {
        sealed class Job : IDisposable
        {
            public Func<bool> Tick; public bool KeepOnError, Dead;
            public void Dispose() => Dead = true;
        }

        static FrameDriver current;
        readonly List<Job> jobs = new List<Job>();

        /// <summary>Calls tick every frame from the next Updating on, until it returns false or the result is disposed.</summary>
        internal static IDisposable Run(Func<bool> tick, bool keepOnError)
        {
            if (current == null)
            {
                var go = new GameObject("MainThreadDispatcher");
                DontDestroyOnLoad(go);
                current = go.AddComponent<FrameDriver>();
                EngineHost.Updating += current.OnUpdating;
            }
            var job = new Job { Tick = tick, KeepOnError = keepOnError };
            current.jobs.Add(job);
            return job;
        }

        void OnUpdating()
        {
            for (int i = 0; i < jobs.Count; i++) // jobs added meanwhile run in this same pass
            {
                var j = jobs[i];
                if (j.Dead) continue;
                try { if (!j.Tick()) j.Dead = true; }
                catch (Exception e) { if (!j.KeepOnError) j.Dead = true; Debug.LogException(e); }
            }
            jobs.RemoveAll(j => j.Dead);
        }

        void OnDestroy()
        {
            EngineHost.Updating -= OnUpdating;
            foreach (var j in jobs) j.Dead = true;
            jobs.Clear();
            if (ReferenceEquals(current, this)) current = null;
        }
    }

    public static class MainThreadDispatcher
    {
        /// <summary>Runs on the engine's host runner, which outlives the caller and scene loads.</summary>
        public static Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(routine);
    }

    public static class ObservableExtensions
    {
        /// <summary>Errors are rethrown; an exception in onNext goes to whoever called OnNext and leaves the subscription alive.</summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => source.Subscribe(new AnonObserver<T>(onNext));
    }

    public static class Observable
    {
        const float Eps = 1e-4f; // float slack when comparing scaled game time

        static IObservable<R> Op<T, R>(IObservable<T> source, Func<IObserver<R>, Action<T>> onNext) =>
            new AnonObservable<R>(o => source.Subscribe(new AnonObserver<T>(onNext(o), o.OnError, o.OnCompleted)));

        // ---- time-based: scaled game time (Time.time), at most one tick per frame, each wait restarting at the tick (no catch-up)

        /// <summary>Emits 0, 1, 2, ... every period of game time, starting one period after subscription; frozen while Time.timeScale is 0.</summary>
        public static IObservable<long> Interval(TimeSpan period) => new AnonObservable<long>(o =>
        {
            float p = (float)period.TotalSeconds, start = Time.time; long n = 0;
            return FrameDriver.Run(() =>
            {
                if (Time.time - start >= p - Eps) { start = Time.time; o.OnNext(n++); }
                return true;
            }, true);
        });

        /// <summary>Emits 0 once after dueTime of game time, then completes.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime) => new AnonObservable<long>(o =>
        {
            float p = (float)dueTime.TotalSeconds, start = Time.time;
            return FrameDriver.Run(() =>
            {
                if (Time.time - start < p - Eps) return true;
                o.OnNext(0L); o.OnCompleted();
                return false;
            }, false);
        });

        /// <summary>Every interval of game time, emits the latest value if one arrived since the previous tick.</summary>
        public static IObservable<T> Sample<T>(this IObservable<T> source, TimeSpan interval)
        {
            var p = (float)interval.TotalSeconds;
            return SampleCore(source, () => { var start = Time.time; return () => { if (Time.time - start < p - Eps) return false; start = Time.time; return true; }; }, true);
        }

        // ---- frame-based: Time.frameCount, ticking in EngineHost.Updating

        /// <summary>Emits 0 and completes n frames after the subscribing frame (n = 0: in the subscribing frame).</summary>
        public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType frameCountType = FrameCountType.Update) => new AnonObservable<long>(o =>
        {
            var due = Time.frameCount + dueTimeFrameCount;
            return FrameDriver.Run(() =>
            {
                if (Time.frameCount < due) return true;
                o.OnNext(0L); o.OnCompleted();
                return false;
            }, false);
        });

        /// <summary>Every n frames from subscription, emits the latest value if one arrived since the previous tick.</summary>
        public static IObservable<T> SampleFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update) =>
            SampleCore(source, () => { var next = Time.frameCount + frameCount; return () => { if (Time.frameCount < next) return false; next = Time.frameCount + frameCount; return true; }; }, false);

        static IObservable<T> SampleCore<T>(IObservable<T> source, Func<Func<bool>> makeClock, bool keepOnError) => new AnonObservable<T>(o =>
        {
            T last = default; bool has = false;
            void Flush() { if (!has) return; has = false; var v = last; last = default; o.OnNext(v); }
            var due = makeClock();
            var job = FrameDriver.Run(() => { if (due()) Flush(); return true; }, keepOnError);
            var sub = source.Subscribe(new AnonObserver<T>(v => { last = v; has = true; }, o.OnError, () => { job.Dispose(); Flush(); o.OnCompleted(); }));
            return Disp.All(job, sub);
        });

        /// <summary>Delivers each value, in order, n frames after the frame it arrived in.</summary>
        public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update) => new AnonObservable<T>(o =>
        {
            var queue = new Queue<(int due, T value)>(); bool completed = false;
            var job = FrameDriver.Run(() =>
            {
                while (queue.Count > 0 && queue.Peek().due <= Time.frameCount) o.OnNext(queue.Dequeue().value);
                if (!completed || queue.Count > 0) return true;
                o.OnCompleted();
                return false;
            }, true);
            var sub = source.Subscribe(new AnonObserver<T>(v => queue.Enqueue((Time.frameCount + frameCount, v)), o.OnError, () => completed = true));
            return Disp.All(job, sub);
        });

        /// <summary>Emits the last value once n frames have passed without a newer one.</summary>
        public static IObservable<T> ThrottleFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update) => new AnonObservable<T>(o =>
        {
            T last = default; bool has = false; int due = 0;
            void Flush() { if (!has) return; has = false; var v = last; last = default; o.OnNext(v); }
            var job = FrameDriver.Run(() => { if (has && Time.frameCount >= due) Flush(); return true; }, true);
            var sub = source.Subscribe(new AnonObserver<T>(v => { last = v; has = true; due = Time.frameCount + frameCount; },
                o.OnError, () => { job.Dispose(); Flush(); o.OnCompleted(); }));
            return Disp.All(job, sub);
        });

        /// <summary>Subscribes to the source at the dispatcher's next tick (this frame's, or the next frame's).</summary>
        public static IObservable<T> SubscribeOnMainThread<T>(this IObservable<T> source) => new AnonObservable<T>(o =>
        {
            IDisposable inner = null; bool disposed = false;
            var job = FrameDriver.Run(() => { if (!disposed) inner = source.Subscribe(o); return false; }, false);
            return new Disp(() => { disposed = true; job.Dispose(); inner?.Dispose(); });
        });

        // ---- plain operators

        /// <summary>A throwing predicate sends the exception to OnError.</summary>
        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate) => Op<T, T>(source, o => v =>
        {
            bool pass;
            try { pass = predicate(v); } catch (Exception e) { o.OnError(e); return; }
            if (pass) o.OnNext(v);
        });

        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) => Op<T, Unit>(source, o => _ => o.OnNext(Unit.Default));

        /// <summary>Values of every source as they come; completes when all sources have completed.</summary>
        public static IObservable<T> Merge<T>(this IObservable<T> source, params IObservable<T>[] others) => new AnonObservable<T>(o =>
        {
            var all = new[] { source }.Concat(others).ToArray();
            int left = all.Length;
            return Disp.All(all.Select(s => s.Subscribe(new AnonObserver<T>(o.OnNext, o.OnError, () => { if (--left == 0) o.OnCompleted(); }))).ToArray());
        });

        /// <summary>Emits a list of one value from each source (in source order) whenever every source has a queued value.</summary>
        public static IObservable<IList<T>> Zip<T>(this IEnumerable<IObservable<T>> sources) => new AnonObservable<IList<T>>(o =>
        {
            var srcs = sources.ToArray();
            var queues = srcs.Select(_ => new Queue<T>()).ToArray();
            var done = new bool[srcs.Length];
            bool CompletedOut() => Enumerable.Range(0, srcs.Length).Any(i => done[i] && queues[i].Count == 0);
            var subs = new IDisposable[srcs.Length];
            for (int i = 0; i < srcs.Length; i++)
            {
                int k = i;
                subs[k] = srcs[k].Subscribe(new AnonObserver<T>(v =>
                {
                    queues[k].Enqueue(v);
                    if (queues.All(q => q.Count > 0)) o.OnNext(queues.Select(q => q.Dequeue()).ToList());
                    if (CompletedOut()) o.OnCompleted();
                }, o.OnError, () => { done[k] = true; if (CompletedOut()) o.OnCompleted(); }));
            }
            return Disp.All(subs);
        });
    }
}

/*
 * Hands out tick signals shared by interval in seconds. Each one is created on first request and
 * driven by a UniRx interval timer that invokes it with a running tick index. Every signal records
 * its latest index, so coroutines can wait for the next tick or for the next multiple of a step
 * count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

[Bind(Bind.From.New, Bind.As.Single)]
public class ClockRepository
{
    private Dictionary<float, ClockSignal> repo = new Dictionary<float, ClockSignal>();

    public ClockSignal Get(float interval)
    {
        // Keys are exact floats, so intervals that are nearly equal but computed differently get
        // separate timers.
        if (!repo.ContainsKey(interval))
        {
            var s = new ClockSignal();
            repo.Add(interval, s);
            Observable.Interval(TimeSpan.FromSeconds(interval)).Subscribe(i => s.Invoke(i));
        }
        return repo[interval];
    }

    public class ClockSignal : UnityEvent<long>
    {
        long count;

        public ClockSignal()
        {
            this.AddListener(SetCounter);
        }

        void SetCounter(long _count)
        {
            this.count = _count;
        }

        public IEnumerator WaitForFrame()
        {
            var waituntil = count + 1;
            yield return new WaitUntil(() => count >= waituntil);
        }

        public IEnumerator WaitForSync(int steps)
        {
            var waituntil = count + steps;
            // Rounds down to a multiple of steps; with count 5 and steps 4, 9 becomes 8, so the
            // wait ends at the next aligned tick.
            waituntil -= waituntil % steps;
            yield return new WaitUntil(() => count >= waituntil);
        }
    }
}

/*
 * Turns three UniRx intervals into Zenject signals: EveryHalfSecond every 0.5 s, EverySecond every
 * 1 s and EverySecondSecond every 2 s, all started once when the injector calls Init.
 */
using System;
using UniRx;
using Signal;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, false)]
public class IntervalTimer 
{
    [Inject]
    void Init(EverySecond everySecond, EverySecondSecond everySecondSecond, EveryHalfSecond everyHalfSecond)
    {
        Observable.Interval(TimeSpan.FromSeconds(0.5f)).SubscribeVoid(() => everyHalfSecond.Fire());
        Observable.Interval(TimeSpan.FromSeconds(1f)).SubscribeVoid(() => everySecond.Fire());
        Observable.Interval(TimeSpan.FromSeconds(2f)).SubscribeVoid(() => everySecondSecond.Fire());
    }
}

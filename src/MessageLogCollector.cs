/*
 * Stores every MessageInfo fired through EventHappened in a growing list, in arrival order.
 * MessageLogController pages through this list.
 */
using System.Collections.Generic;
using UniRx;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, false)]
public class MessageLogCollector
{
    public List<MessageInfo> events = new List<MessageInfo>();

    [Inject]
    private void Init(Signal.EventHappened eventHappened)
    {
        eventHappened.AsObservable.Subscribe(e => events.Add(e));
    }
}

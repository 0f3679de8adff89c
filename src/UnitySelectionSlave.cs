using UnityEngine;
using Zenject;

[Bind(ToMethod = false, AsEnum = AsEnum.Single, NonLazy = true, InitPriority = 1)]
public class UnitySelectionSlave {

    [Inject]
    void Init(Signal.SelectionChanged selectionChanged)
    {

    }

}

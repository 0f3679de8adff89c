/*
 * Single main-scene instance whose injection method takes the SelectionChanged signal as its only
 * parameter.
 */
using UnityEngine;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, false, null, null, Bind.SceneMain)]
public class UnitySelectionSlave {

    [Inject]
    void Init(Signal.SelectionChanged selectionChanged)
    {

    }

}

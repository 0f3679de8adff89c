using UniRx;
using UnityEngine;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, false, null, null, Bind.SceneMain)]
public class ZoneColorWatchdog
{
    /// <summary>
    /// Only a selection with a ClaimCC counts as a claim; null means nothing is selected.
    /// </summary>
    bool IsClaimController (GameObject go)
    {
        return go != null && go.HasComponent<ClaimCC>();
    }
    
    [Inject]
    void Init(SelectionController selectionController, 
        Signal.SelectionChanged selectionChanged,
        ZoneColorOverlay zoneOverlay,
        ReactiveCollection<ClaimCC> claimControllers)
    {
        // Show/hide overlay when selection changes
        selectionChanged.AsObservable
            .Where(_ => !IsClaimController(selectionController.SelectedObject))
            .SubscribeVoid(zoneOverlay.Deactivate);
        // The two filters cancel each other, so each selection change either activates or
        // deactivates the overlay, never both.
        selectionChanged.AsObservable
            .Where(_ => IsClaimController(selectionController.SelectedObject))
            .SubscribeVoid(zoneOverlay.Activate);
        // in case it's already selected when a claim is added, activate it anyway                
        claimControllers.ObserveCountChanged()
            .DelayFrame(1) //while adding, the count change is called before the construction is done
            .Where(_ => IsClaimController(selectionController.SelectedObject))
            .SubscribeVoid(zoneOverlay.Activate);
    }
}

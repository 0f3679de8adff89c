/*
 * Info panel for a selected exit hopper that shows every item type as a toggle button. A click
 * toggles that type in the hopper's filter, and the AcceptedGoodsChanged signal makes each button
 * refresh its active state from IsAccepted.
 */
using UnityEngine;
using Zenject;
using UnityEngine.Events;
using UniRx;
using System;
using System.Linq;

public class DepotExitIPC : AbstractIPC
{
    public ExitHopperCC selectedHopper;

    [Inject]
    private UIRepo uiRepo;

    [Inject]
    private ItemTypes itemTypes;

    [Inject]
    private Signal.AcceptedGoodsChanged acceptedGoodsChanged;

    public override void Initialize(object o)
    {
        this.selectedHopper = (ExitHopperCC)o;
        this.acceptedGoodsChanged.Fire();
    }

    private void ToggleGood(ObjectType t)
    {
        if (selectedHopper != null)
        {
            this.selectedHopper.typeFilter.ToggleType(t);
        }
        this.acceptedGoodsChanged.Fire();
    }

    private bool IsAccepted(ObjectType type)
    {
        // When no hopper is selected, no type counts as accepted.
        return this.selectedHopper?.typeFilter.AcceptsType(type) ?? false;
    }

    public override void UpdateUI()
    {
        this.uiRepo.Title(this.gameObject).UIText("Depot Exit");
        this.AddFollowButton(this.gameObject);
        this.uiRepo.Label(this.gameObject).UIText("Outgoing goods:");
        // The size argument is ceil(count / 4) + 1, so 10 item types give 3 + 1 = 4.
        var container = this.uiRepo.IconGridContainer(this.gameObject, Mathf.CeilToInt(this.itemTypes.Count() / 4f) + 1);
        foreach (ObjectType type in itemTypes)
        {
            this.uiRepo.ButtonObjectType(container, type).UIAction(() => { this.ToggleGood(type); }).UIActive(acceptedGoodsChanged, () => IsAccepted(type));
        }
    }
}

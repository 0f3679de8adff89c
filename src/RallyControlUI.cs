/*
 * Panel with two buttons: one switches the input action to DoRally and shows as active while that
 * action is current, the other clears the rally point. DoRally then handles the next selection by
 * placing or clearing the rally point in RallySystem.
 */
using System.Linq;
using Zenject;
using UnityEngine;
using UnityEngine.Events;

[Bind(Bind.From.ComponentInHierarchy, Bind.As.Single, false)]
public class RallyControlUI : ModalPanel
{
    public GameObject container;

    [Inject] UIRepo uiRepo;
    [Inject] RallySystem rallySystem;
    [Inject] Signal.UIActionChanged uIActionChanged;

    [Inject]
    void Init()
    {

        // The active state is re-evaluated whenever UIActionChanged fires.
        uiRepo.ButtonIcon(container).UIIcon( "Fight" ).UIActive( uIActionChanged, ()=> inputManager.currentAction != null && inputManager.currentAction is DoRally ).UIAction(SetRallyFlag);

        uiRepo.ButtonIcon(container).UIIcon("Close").UIAction(ClearRallyFlag);
    }

    public void SetRallyFlag()
    {
        inputManager.SetAction("DoRally");
    }

    public void ClearRallyFlag()
    {
        rallySystem.ClearRallyPoint();
    }

    public override string ButtonID()
    {
        return "Rally";
    }
}

public class DoRally : AbstractDo
{
    [Inject] RallySystem rallySystem;
    public override string IconName()
    {
        return "Fight";
    }

    public override void OnSelect(GameObject go, System.Collections.Generic.IEnumerable<Tile> tiles)
    {
        soundEvent.Fire("PlaceZone", null);
        // Uses the first selected tile; an empty selection removes the flag instead. tiles must
        // not be null.
        if ( tiles.Count() > 0 )
        {
            rallySystem.SetRallyPoint(tiles.First());
        }
        else
        {
            rallySystem.ClearRallyPoint();
        }
    }
}

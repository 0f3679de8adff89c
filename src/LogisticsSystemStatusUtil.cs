/*
 * Gives a logistics client's UI colour and status key from its links. A client supplies if it has
 * outgoing targets and requests if any link in the system points to it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class LogisticsSystemStatusUtil : List<ILogisticsClient>
{
    [Inject]
    LogisticsSystem logisticsSystem;
    [Inject]
    UIRepo uiRepo;

    public Color GetStatusColor(ILogisticsClient c)
    {
        if (c == null) { return uiRepo.colorImpossible; }
        
        bool isSupplier = c.GetLogisticsTargets().Count() > 0;
        bool isRequester = logisticsSystem.GetLinks().Any(l => l.Item2 == c);
        bool hasItem = isSupplier && c.ProvidedItems().Count() > 0;
        bool hasRequest = isRequester && c.WantsToHaveAnything();

        // An offered item or open request ranks above mere connection; a null client is shown as
        // impossible.
        if (hasItem || hasRequest) { return uiRepo.colorHighlighted; }
        if (isSupplier || isRequester) { return uiRepo.ColorSelected; }
        return uiRepo.ColorNormal;
    }

    public string GetStatus(ILogisticsClient c)
    {
        if (c == null) { return "Logistics.Status.NotConnected"; }

        bool isSupplier = c.GetLogisticsTargets().Count() > 0;
        bool isRequester = logisticsSystem.GetLinks().Any(l => l.Item2 == c);
        bool hasItem = isSupplier && c.ProvidedItems().Count() > 0;
        bool hasRequest = isRequester && c.WantsToHaveAnything();
        // Keys go from most to least active: supply plus request, then supply or request alone,
        // then connection without current demand. A client with targets and items but no open
        // request returns Supply.
        if (hasItem)
        {
            if (hasRequest) { return "Logistics.Status.SupplyRequest"; }
        }
        if (hasItem) { return "Logistics.Status.Supply"; }
        if (hasRequest) { return "Logistics.Status.Request"; }
        if (isSupplier)
        {
            if (isRequester) { return "Logistics.Status.CanSupplyRequest";}
        }
        if (isSupplier) { return "Logistics.Status.CanSupply"; }
        if (isRequester) { return "Logistics.Status.CanRequest"; }
        return "Logistics.Status.NotConnected";
    }
}

/*
 * Panel for a selected ClaimCC that lets the player pick one of five colours, each shown as a
 * bonfire model icon. Initialize stores the claim in a static field and fires both signals, so the
 * icon and active-state bindings refresh at once. Each button's action calls SetColor with its own
 * index.
 */
using System.Linq;
using UnityEngine;
using Zenject;

public class ClaimIPC : AbstractIPC 
{
    /// <summary>
    /// Static, so all instances share it; the lambdas below read it each time they refresh or are
    /// clicked.
    /// </summary>
    public static ClaimCC selectedClaim;

    [Inject] Localization localization;
    [Inject] UIRepo uiRepo;
    [Inject] ObjectTypeRepo objectTypeRepo;
    [Inject] Signal.IconGeneratorFinished iconGeneratorFinished;
    [Inject] Signal.ClaimColorChanged claimColorChanged;

    public override void Initialize(object o)
    {
        selectedClaim = (ClaimCC)o;
        iconGeneratorFinished.Fire();
        claimColorChanged.Fire();
    }

    public override void UpdateUI()
    {
        uiRepo.Title     (gameObject).UIText(objectTypeRepo.Get("bonfire").localizedName);
        AddFollowButton (gameObject);

        uiRepo.HR        (gameObject);
        
        PanelClaimColor();

    }

    void PanelClaimColor()
    {
        uiRepo.Label(gameObject)                                
              .UIText(localization.Get("UI.SelectZoneColor"));

        var container = uiRepo.IconGridContainer(gameObject, 1);

        // Needs the bonfire type to have at least five prefab variations. Index 3 shows
        // Prefabs[3]'s last icon and is marked active when the claim colour is 3.
        for (var i = 0; i < 5; i++)
        {
            // A C# for loop shares one variable across iterations, so without this copy every
            // lambda would see 5.
            var _i = i;
            var variation = objectTypeRepo.Get("bonfire").modelInfo.Prefabs[_i];
            uiRepo.ButtonIcon( container)
                       .UIIcon(iconGeneratorFinished, () => variation.Last().icon)
                       .UIActive(claimColorChanged, () => selectedClaim?.color == _i)
                       .UIAction(() => { selectedClaim?.SetColor(_i);});
        }
    }
}

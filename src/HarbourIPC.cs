/*
 * Shows up to five supplying ships from the spawner as button rows, each with an icon, text,
 * tooltip and colour derived from the ship's state. Rows are built once in UpdateUI and bound by
 * index, and the icon, text and colours are re-evaluated on every EverySecond tick. A row
 * therefore shows whichever ship currently sits at that index, and an empty index yields null or
 * transparent values so the row shows nothing.
 */
using UnityEngine;
using System.Linq;
using Zenject;
using Signal;

public class HarbourIPC : AbstractIPC
{
    public HarbourCC harbour;
    [Inject] private UIRepo uiRepo;
    [Inject] private EverySecond everySecond;
    [Inject] private CargoShipSpawner shipSwawner;
    [Inject] private Localization localization;
    Color transparent = new Color(0, 0, 0, 0);


    public override void Initialize(object o)
    {
        harbour = (HarbourCC)o;
    }

    /// <summary>
    /// Every row accessor goes through here and treats a null result as an empty slot.
    /// </summary>
    SupplyingShip GetSS(int n)
    {
        return shipSwawner.supplyingShips.SafeGetByIndex(n);
    }
    string IconForShip(int n)
    {
        var ss = GetSS(n);
        if (ss == null) return null;
        // Outbound states (MovingHome, LeavingHarbor) show "World" and inbound states
        // (MovingToIsland, ApproachingHarbor) show "House"; any unlisted state gives no icon.
        switch (ss.shipState)
        {
			case SupplyingShip.ShipState.MovingHome: 			return "World";
			case SupplyingShip.ShipState.Load: 					return "Load";
			case SupplyingShip.ShipState.Unload: 				return "Unload";
			case SupplyingShip.ShipState.Waiting:				return "Pause";
			case SupplyingShip.ShipState.MovingToIsland:        return "House";
			case SupplyingShip.ShipState.ApproachingHarbor:     return "House";
			case SupplyingShip.ShipState.LeavingHarbor:         return "World";
            default:                                            return null;
        }
    }
    Color ColorForShip(int i)
    {
        var ss = GetSS(i);
        if (ss == null) return transparent;
        // The selected colour marks Unload, ApproachingHarbor and LeavingHarbor, and the other
        // states use the normal colour; an empty slot is transparent, and because image and text
        // share this delegate, both vanish.
        switch (ss.shipState)
        {
            case SupplyingShip.ShipState.MovingHome:			return uiRepo.ColorNormal;
			case SupplyingShip.ShipState.Load:					return uiRepo.ColorNormal;
			case SupplyingShip.ShipState.Unload:				return uiRepo.ColorSelected;
			case SupplyingShip.ShipState.Waiting:				return uiRepo.ColorNormal;
			case SupplyingShip.ShipState.MovingToIsland:		return uiRepo.ColorNormal;
			case SupplyingShip.ShipState.ApproachingHarbor:		return uiRepo.ColorSelected;
			case SupplyingShip.ShipState.LeavingHarbor:			return uiRepo.ColorSelected;
            default:                                            return uiRepo.ColorNormal;
        }
    }
    TooltipInfo TooltipForShip(int i)
    {
        var ss = GetSS(i);
        if (ss == null) return null;
        // Goods are deduplicated before their names are joined, so a good carried several times is
        // listed once.
        var tt = new TooltipInfo(localization.Get("UI.Harbour.Explanation"),
                "#person Origin: " + ss.OriginIsland,
                "#stats Travel time: " + ss.travelTime,
                "#stats Load time: " + ss.loadTime,
                "#ingredient Goods: " + ss.goods.Distinct().Select(g => g.localizedName).Cat(", ")
            );
        return tt;
    }
    string NameForShip(int n)
    {
        var ss = GetSS(n);
        if (ss == null) return null;
        string s = ss.OriginIsland;
        // The time is rounded to whole seconds and the suffix appears only while positive: 12.4
        // gives "(12s left)", while 0.3 rounds to 0 and drops it.
        int timeLeft = Mathf.RoundToInt(ss.timeLeft);
        if (timeLeft > 0)
        {
            s += " (" + timeLeft + "s left)";
        }
        return s;
    }

    public override void UpdateUI()
    {
        uiRepo.Title(gameObject).UIText("Harbour");
        AddFollowButton(gameObject);
        uiRepo.Label(gameObject).UIText("Incoming ships:");

		// The row count is fixed at five, so ships past index four are not shown.
		for (int i = 0; i < 5 ; i++)
		{
			// Each closure needs its own copy of the index; capturing i would leave every row
			// reading 5 once the loop ends.
			int _i = i;
			uiRepo.ButtonLabelIcon(gameObject)
				.UIIcon(everySecond, () => IconForShip(_i))
				.UIText(everySecond, () => NameForShip(_i))
				.UITooltip(() => TooltipForShip(_i))
				.UIColorImage(everySecond, () => ColorForShip(_i))
				.UIColorText(everySecond, () => ColorForShip(_i));
		}
	}

	public enum ShipState
	{
		MovingHome,
		Load,
		Unload,
        Waiting,
        MovingToIsland,
        ApproachingHarbor,
        LeavingHarbor
	}
}

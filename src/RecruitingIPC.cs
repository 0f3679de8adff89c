/*
 * Builds the recruitment info panel for one selected recruiting flag. It shows up to three
 * candidate settlers, up to four enemies that must be defeated, up to three goods requirements,
 * and a recruit button. The panel never stores widget state itself: each widget is bound to a
 * lambda that reads the static selectedFlag again whenever a signal fires. Settler and requirement
 * widgets refresh on stockpileInventoryChanged, and enemy widgets refresh on actorDied. Initialize
 * swaps in a new flag and fires both signals so that every bound widget re-evaluates against that
 * flag.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class RecruitingIPC : AbstractIPC {
    [Inject] private SettlerUIFunctions settlerUIFunctions;
    [Inject] private Localization localization;
    [Inject] private TaskGroupRepo taskGroupRepo;
    [Inject] private UIRepo uiRepo;
    [Inject] private CameraTarget cameraTarget;
    [Inject] private UniRx.ReactiveCollection<StockpileZoneCC> stockpileZones;
    [Inject] private UniRx.ReactiveCollection<ActorCC> actors;
    [Inject] private Signal.StockpileInventoryChanged stockpileInventoryChanged;
    [Inject] private Signal.ActorDied actorDied;

    /// <summary>
    /// Static, so it is shared by every instance of this panel and read by all the widget lambdas
    /// at refresh time, and not only when the widgets are built.
    /// </summary>
    public static RecruitingCC selectedFlag;

    public override void Initialize(object o) {
        // The argument is cast directly, so a non-RecruitingCC argument throws here; null is
        // accepted and the getters below treat it as an empty panel.
        selectedFlag = (RecruitingCC) o;
        stockpileInventoryChanged.Fire();
        actorDied.Fire();
    }

    public override void UpdateUI() {
        uiRepo.Title(gameObject).UIText(localization.Get("UI.Recruitment"));
        AddFollowButton(gameObject);
        PanelSettlers();
        PanelEnemies();
        PanelRequirements();
        PanelRecruit();
    }

    void PanelSettlers() {
        for (int i = 0; i < 3; i++) {
            // Each lambda runs later, on a signal, so it needs its own copy of the index;
            // capturing i itself would make all three slots read the final value 3.
            int _i = i;
            uiRepo.ButtonLabelIcon(gameObject)
                .UIIcon(stockpileInventoryChanged, () => GetSettlerIcon(_i))
                .UIText(stockpileInventoryChanged, () => GetSettlerText(_i))
                .UIColorText(stockpileInventoryChanged, () => GetSettlerColor(_i))
                .UIColorImage(stockpileInventoryChanged, () => GetSettlerColor(_i))
                .UIAction(() => FollowSettler(_i));
        }

        uiRepo.HR(gameObject);
    }

    string GetSettlerText(int _i) {
        return selectedFlag == null
            ? null
            : selectedFlag.ValidActorsToRecruit.SafeGetByIndex(_i)?.Meta()
             ?.givenname;
    }

    Texture2D GetSettlerIcon(int _i) {
        return selectedFlag == null
            ? null
            : selectedFlag?.ValidActorsToRecruit.SafeGetByIndex(_i)?.Meta()
             ?.Icon;
    }

    void FollowSettler(int n) {
        var g = selectedFlag?.ValidActorsToRecruit.SafeGetByIndex(n)
         ?.gameObject;
        if (g != null) {
            cameraTarget.Follow(g);
        }
    }

    /// <summary>
    /// Slots past the end of the candidate list are drawn transparent, which hides them; with two
    /// valid actors, slots 0 and 1 get the active colour and slot 2 is invisible.
    /// </summary>
    Color GetSettlerColor(int n) {
        return selectedFlag == null
            ? Transparent
            : n < selectedFlag.ValidActorsToRecruit.Count()
                ? uiRepo.ColorActiveText
                : Transparent;
    }

    void PanelEnemies() {
        uiRepo.Label(gameObject).UIText(localization.Get("UI.Recruit.Defeat"));
        var detailGraph = uiRepo.IconGridContainer(gameObject, 1);

        for (int i = 0; i < 4; i++) {
            int _i = i;
            uiRepo.LabelIcon(detailGraph)
                .UIIcon(actorDied, () => GetEnemyIcon(_i))
                .UIColorImage(actorDied, () => GetEnemyColor(_i))
                .UIAction(() => FollowEnemy(_i));
        }

        uiRepo.HR(gameObject);
    }

    void FollowEnemy(int i) {
        var g = selectedFlag?.ValidEnemiesToDefeat.SafeGetByIndex(i)
         ?.gameObject;
        if (g != null) {
            cameraTarget.Follow(g);
        }
    }

    Texture2D GetEnemyIcon(int i) {
        var g = selectedFlag?.ValidEnemiesToDefeat.SafeGetByIndex(i);
        if (g != null) {
            return g.GetObjectType()
                .modelInfo.icon;
        }

        return null;
    }

    /// <summary>
    /// When selectedFlag is null the lifted comparison null &gt; i is false, so the slot falls
    /// through to Transparent.
    /// </summary>
    Color GetEnemyColor(int i) {
        return selectedFlag?.ValidEnemiesToDefeat.Count() > i
            ? UIRepo.COLORACTIVETEXT
            : Transparent;
    }

    void PanelRequirements() {
        uiRepo.Label(gameObject).UIText(localization.Get("UI.Recruit.Requirements"));
        for (int i = 0; i < 3; i++) {
            int _i = i;
            uiRepo.ButtonLabelIcon(gameObject)
                .UIIcon(stockpileInventoryChanged,
                    () => selectedFlag?.goodRequirements.SafeGetByIndex(_i)
                     .Key?.modelInfo.icon)
                .UIText(stockpileInventoryChanged, () => RequirementString(_i))
                .UIColorImage(stockpileInventoryChanged, () => GetRequirementColor(_i))
                .UIColorText(stockpileInventoryChanged, () => GetRequirementColor(_i));
        }

        uiRepo.HR(gameObject);
    }

    /// <summary>
    /// Existing requirements are coloured by whether the flag reports them met (active or
    /// impossible colour); slots beyond the requirement count, or a missing flag, are transparent.
    /// </summary>
    Color GetRequirementColor(int n) {
        if (selectedFlag == null) {
            return Transparent;
        }

        if (n < selectedFlag.goodRequirements.Count()) {
            return selectedFlag.RequirementMet(selectedFlag.goodRequirements.ElementAt(n))
                ? uiRepo.ColorActiveText
                : uiRepo.colorImpossible;
        }

        return Transparent;
    }

    /// <summary>
    /// Produces text such as "name (4/10)": the current count in all stockpiles over the required
    /// amount; an empty slot gives an empty string.
    /// </summary>
    string RequirementString(int i) {
        if (selectedFlag == null) {
            return string.Empty;
        }

        var rp = selectedFlag.goodRequirements.SafeGetByIndex(i);
        return rp.Key is null
            ? string.Empty
            : $"{rp.Key.localizedName} ({CurrentItemsInStockpiles(rp.Key)}/{rp.Value})";
    }

    bool RequirementMet(int i) {
        if (selectedFlag == null) {
            return false;
        }

        if (selectedFlag.goodRequirements.Count() <= i) {
            return false;
        }

        return selectedFlag.RequirementMet(selectedFlag.goodRequirements.ElementAt(i));
    }

    /// <summary>
    /// Flattens every tile of every stockpile zone into its items and counts those matching the
    /// type, so the whole collection is scanned on each inventory-change refresh.
    /// </summary>
    int CurrentItemsInStockpiles(ObjectType type) {
        return stockpileZones.SelectMany(z => z.tiles)
             .SelectMany(tile => tile.itemsOnTile)
             .Count(type.ObjectHasSameType);
    }

    static readonly Color Transparent = new Color(0, 0, 0, 0);

    void PanelRecruit() {
        var container = uiRepo.IconGridContainer(gameObject, 1);
        // The active state is bound to both signals because Possible depends on stock levels and
        // on enemies dying.
        uiRepo.ButtonIcon(container)
            .UIIcon("People")
            .UIActive(stockpileInventoryChanged, Possible)
            .UIActive(actorDied, Possible)
            .UIAction(() => DoRecruit())
            .UITooltip(() => new TooltipInfo("UI.Recruit"));
    }

    void DoRecruit() {
        if (selectedFlag == null) {
            return;
        }

        selectedFlag.ExecuteRecruitment();
    }

    bool Possible() {
        return selectedFlag?.RequirementsMet() ?? false;
    }
}

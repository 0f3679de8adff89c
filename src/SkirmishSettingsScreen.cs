/*
 * Builds the skirmish setup panel at Start. It adds a button for each scenario sorted by number
 * and one for each map modifier, then seed controls and Start, Cancel and Randomize buttons. Each
 * button recolours itself by re-running its selection check on every SkirmishSettingsChanged. Each
 * click changes SkirmishSettings, which fires that signal again. The Fire at the end of Start
 * gives every button its initial colour.
 */
using Zenject;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using System.Runtime.CompilerServices;

public class SkirmishSettingsScreen : ModalPanel {
    [Inject] ScenarioCreator scenarioCreator;
    [Inject] SkirmishSettings skirmishSettings;
    [Inject] MapModifierRepo mapModifierRepo;
    [Inject] ScenarioRepo scenarioRepo;
    [Inject] Localization localization;
    [Inject] UIRepo uiRepo;
    [Inject] Signal.SkirmishSettingsChanged settingsChanged;

    const int CellWidth = 310;

    public GameObject PanelModifiers;
    public GameObject PanelPresets;
    public GameObject PanelControls;
    public GameObject PanelSeed;

    public override string ButtonID()
    { 
        return null;
    }

    public override void Start() {
        base.Start();

        PanelModifiers.ClearChildren();

        // Ordering by Number makes the preset list follow the scenario numbers.
        foreach (var si in scenarioRepo.Scenarios.Values.OrderBy(s => s.CI<ScenarioInfo>().Number)) {
            AddButtonForScenario(si);
        }
        foreach (var mi in mapModifierRepo.Modifiers.Values)
        {   
            AddButtonForMapModifier(mi);
        }

        AddSeedButtons();
        AddControlButtons();

        settingsChanged.Fire();
    }

    void AddControlButtons() {
        uiRepo.ButtonLabelIcon(PanelControls).UIIcon("Check").UIText("Start").UIAction(StartMap);
        uiRepo.ButtonLabelIcon(PanelControls).UIIcon(Resources.Load<Texture2D>("icons/Close")).UIText("Cancel").UIAction(ModalPanel.DeactivateAll);
        uiRepo.ButtonLabelIcon(PanelControls).UIIcon(Resources.Load<Texture2D>("icons/Logistics")).UIText("Randomize").UIAction(Randomize);
    }

    void AddButtonForScenario(ScenarioInfoCollection sic)
    {
        ScenarioInfo si = sic.CI<ScenarioInfo>();
        Texture icon = null;
        if (si.Icon != null)
        {
            icon = Resources.Load("icons/" + si.Icon) as Texture;
        }
        // The scenario's number and name are bold, then a line break, then the localized
        // description, e.g. "<b>1. Name</b><br>description".
        string text = $"<b>{si.Number}. {si.name}</b><br>{localization.Get(si.Description)}";

        uiRepo.ButtonLabelIcon(PanelPresets).UIIcon(icon)
            .UIText(text)
            .UITextWidth(CellWidth)
            .UIColorText(settingsChanged, () => skirmishSettings.scenarioInfo != si ? uiRepo.ColorNormal : uiRepo.ColorSelected)
            .UIColorImage(settingsChanged, () => skirmishSettings.scenarioInfo != si ? uiRepo.ColorNormal : uiRepo.ColorSelected)
            .UIAction(() => skirmishSettings.ApplyScenario(si));
        // Scenario number 1 is applied while the buttons are built. Its modifiers and seed replace
        // the defaults from SkirmishSettings.Init, so the screen opens with it selected.
        if (si.Number == 1) {
            Debug.Log($"si = {si}");
            skirmishSettings.ApplyScenario(si);
        }
    }

    void AddButtonForMapModifier(MapModifierInfo mi)
    {
        ModifierInfo mod = mi.CI<ModifierInfo>();
        Texture icon = null;
        if (mod.Icon != null) {
            icon = Resources.Load("icons/" + mod.Icon) as Texture;
        }
        string text = "<b>" + mod.name + "</b><br>" + localization.Get(mod.Description);

        uiRepo.ButtonLabelIcon(PanelModifiers).UIIcon(icon)
            .UIText(text)
            .UITextWidth(CellWidth)
            .UIColorText(settingsChanged, () => !skirmishSettings.modifiers.Contains(mi) ? uiRepo.ColorNormal : uiRepo.ColorSelected)
            .UIColorImage(settingsChanged, () => !skirmishSettings.modifiers.Contains(mi) ? uiRepo.ColorNormal : uiRepo.ColorSelected)
            .UIAction(() => skirmishSettings.Toggle(mi));
    }

    void AddSeedButtons()
    {
        // The label text is rebuilt on every settingsChanged, so the shown seed follows
        // RandomizeSeed and ApplyScenario.
        uiRepo.Label(PanelSeed).UIText(settingsChanged, () => "Seed: " + skirmishSettings.MapSeed);
        uiRepo.ButtonLabelIcon(PanelSeed).UIIcon("Compass").UIText("Randomize").UIAction(skirmishSettings.RandomizeSeed);
    }

    void StartMap() {
        // The panel hides itself before StartGame begins the fade and the scene load.
        gameObject.SetActive(false);
        skirmishSettings.StartGame();
    }

    void Randomize()
    {
        // A random scenario built from two values in [0, 1] replaces the modifiers and seed
        // through ApplyScenario.
        var si = scenarioCreator.CreateRandom(Random.value, Random.value);
        skirmishSettings.ApplyScenario(si);
    }
}

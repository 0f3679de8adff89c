/*
 * Rebuilds the settings screen from PlayerSettings whenever UpdateUI runs. For each distinct
 * category, in order of first appearance, it adds a heading and one button per setting, padded
 * with empty labels so rows line up in threes. Binary settings show a check or close icon and
 * toggle when clicked. Number settings get two icon buttons calling Add(-1) and Add(1), plus the
 * formatted value. Buttons refresh on GameSettingsChanged, which UpdateUI fires once at the end to
 * set their initial state.
 */
using System.Linq;
using Signal;
using UnityEngine;
using Zenject;


public class SettingsScreenController: ModalPanel 
{
    [Inject] private UIRepo uiRepo;
    [Inject] private Localization localization;
    [Inject] private GameSettingsChanged gameSettingsChanged;
    [Inject] private PlayerSettings playerSettings;
    [Inject] private WelmeraButtonLockerHighlighter highlighter;
    public GameObject mainPanel;

    public override string ButtonID()
    {
        return null;
    }

    public override void UpdateUI ()
    {
        mainPanel.ClearChildren();
        Debug.Log("Setting.AllSettings.Count() = " + playerSettings.AllSettings().Count());
        foreach(string cat in playerSettings.AllSettings().Select(s => s.category).Distinct())
        {
            AddCategory(cat);
        }
        gameSettingsChanged.Fire();
    }

    void AddCategory(string cat)
    {
        // i counts grid cells and starts at 1 for the heading. For example, FillRow pads the
        // heading row to i = 3, four settings bring i to 7, and the final FillRow adds two blanks
        // to reach 9, giving three full rows.
        int i = 1;
        uiRepo.Label(mainPanel).UIText(localization.Get("Settings.Category." + cat) + ":").UITextMargin(new Vector4(10, 15, 0, 0));
        FillRow(ref i);
        foreach (Setting setting in playerSettings.AllSettings().Where(s => s.category == cat))
        {
            CreateSettingButton(setting);
            i++;
        }
        FillRow(ref i);
    }

    int FillRow(ref int i)
    {
        // Adds empty labels until i is a multiple of 3. Nothing is added if it already is one.
        while (i % 3 != 0)
        {
            uiRepo.Label(mainPanel).UIText(string.Empty);
            i++;
        }
        return i;
    }

    void CreateSettingButton(Setting _setting)
    {
        Setting setting = _setting;
        // Only Binary and Number settings produce a button.
        switch(setting.type)
        {
            case Setting.SettingType.Binary: 
                uiRepo.ButtonLabelIcon(mainPanel).UIText(localization.Get("Settings." + setting.name))
                .UITooltip("Settings." + setting.name)
                .UIIcon(gameSettingsChanged, () => setting.value == 1 ? "Check" : "Close")
                .UIAction(() => setting.Toggle())
                .UIColorImage(gameSettingsChanged, () => setting.value == 1 ? uiRepo.ColorSelected : uiRepo.ColorNormal);
                break;
            case Setting.SettingType.Number:        
                uiRepo.ButtonLabelWithTwoIcons(mainPanel, () => setting.Add(-1), () => setting.Add(1))
                         .UIText(gameSettingsChanged, 
                                 () => localization.Get("Settings." + setting.name) + ": " + setting.display(setting.value))
                         .UITooltip("Settings." + setting.name);
                break;
        }
    }
}

/*
 * Declares every player-facing option as a Setting with a category, a key, a default and an
 * allowed integer range, plus an optional formatter for its displayed value. The container builds
 * one shared instance. Five frames after injection, the Language range and its formatter are
 * filled from the available localizations. AllSettings exposes every public field through
 * reflection, so a generic settings screen can list them.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single)]
public class PlayerSettings
{
    /// <summary>
    /// A Binary setting keeps the constructor's 0..1 range; Number settings pass their own range
    /// and a display function, e.g. Antialiasing 0..2 shows Off, FXAA or TAA.
    /// </summary>
    public Setting Antialiasing = new Setting("Graphics", "AA", 1, Setting.SettingType.Number, 0, 2, x => x == 0 ? "Off" : x == 1 ? "FXAA" : "TAA");
    public Setting Bloom = new Setting("Graphics", "Bloom");
    public Setting DepthOfField = new Setting("Graphics", "DOF");
    public Setting Bevel = new Setting("Graphics", "Bevel");
    public Setting Fog = new Setting("Graphics", "Fog");
    /// <summary>
    /// Brightness is stored in tenths: -15 shows "-1.5", and the watchdog turns it into post
    /// exposure the same way.
    /// </summary>
    public Setting Brightness = new Setting("Graphics", "Brightness", 0,Setting.SettingType.Number,-15,15,x=>$"{x/10f}");
    public Setting AO = new Setting("Graphics", "AO", 1, Setting.SettingType.Number, 0, 2, x => x == 0 ? "Off" : x == 1 ? "Medium" : "High");
    public Setting FPS = new Setting("Graphics", "FPS", 0);
    /// <summary>
    /// UIScale 10 shows "100%"; the range 5..12 also keeps the watchdog's 10/value division away
    /// from zero.
    /// </summary>
    public Setting UIScale = new Setting("Graphics", "UIScale", 10, Setting.SettingType.Number,5,12, x => (x*10) + "%");
    public Setting HitAnimations = new Setting("Graphics", "Hit");
    public Setting Shadows = new Setting("Graphics", "Shadows", 2, Setting.SettingType.Number, 0, 2, x => x == 0 ? "Off" : x == 1 ? "Hard" : "Soft");

    public Setting Music = new Setting("Audio", "Music", 8, Setting.SettingType.Number, 0, 10, x => (x * 10) + "%");
    public Setting Ambience = new Setting("Audio", "Ambience", 10, Setting.SettingType.Number, 0, 10, x => (x * 10) + "%");
    public Setting Sound = new Setting("Audio", "Sound", 10, Setting.SettingType.Number, 0, 10, x => (x * 10) + "%");

    public Setting RightDrag = new Setting("Gameplay", "RightDrag");
    public Setting BorderScroll = new Setting("Gameplay", "Scroll", 0);
    public Setting ScrollSpeed = new Setting("Gameplay", "ScrollSpeed", 5, Setting.SettingType.Number, 1, 15, x => "x" +x);
    public Setting RotateSpeed = new Setting("Gameplay", "RotateSpeed", 15, Setting.SettingType.Number, 1, 25, x => "x" + x);

    public Setting Clouds = new Setting("Graphics", "Clouds");
    public Setting Weather = new Setting("Graphics", "Weather");
    public Setting ShowHints = new Setting("Gameplay", "Hints");

    public Setting ScreenshotScale = new Setting("Other", "SSScale", 1, Setting.SettingType.Number,1,16,x=>"x"+x);

    /// <summary>
    /// Autosave counts 5-minute steps: 2 shows "10m", 6 shows "30m", 0 shows "off".
    /// </summary>
    public Setting Autosave = new Setting("Other", "Autosave", 2, Setting.SettingType.Number, 0, 6, x => x == 0 ? "off" : (x * 5) + "m");

    public Setting Language = new Setting("Other", "Language", 0, Setting.SettingType.Number, 0, 100);
    public Setting Debug = new Setting("Other", "Debug");

    [Inject]
    void Init(DiContainer container)
    {
        // LateInit runs five frames later, so until then Language keeps its 0..100 range and has
        // no display function.
        Observable.TimerFrame(5).SubscribeVoid(()=>LateInit(container));
    }

    void LateInit(DiContainer container)
    {
        var loc = container.Resolve<Localization>();
        // With three available languages the range becomes 0..2; a value already stored above the
        // new max is not clamped until Set is called again.
        Language.max = loc.AvailableLanguages.Count() - 1;

        Language.display = x => loc.AvailableLanguages.SafeGetByIndex(x) ?? "Invalid";
    }

    public IEnumerable<Setting> AllSettings()
    {
        // GetFields returns every public field, and each one is cast to Setting, so a public field
        // of another type would make the cast throw while the sequence is enumerated.
        return GetType().GetFields().Select(f => (Setting)f.GetValue(this));
    }
}

/// <summary>
/// An integer value clamped to [min, max] that fires GameSettingsChanged on every Set; Binary
/// settings use 0 and 1.
/// </summary>
public class Setting
{
    [Inject] Signal.GameSettingsChanged gameSettingsChanged;

    public readonly string name;
    public readonly string category;

    public int min;
    public int max;

    public int value = 1;

    public SettingType type = SettingType.Binary;

    public System.Func<int, string> display;

    public Setting(string _category, string _name, int defaultvalue = 1, SettingType _type = SettingType.Binary, int min = 0, int max = 1, System.Func<int,string> display = null)
    {
        this.Inject();

        this.min = min;
        this.max = max;
        this.display = display;

        name = _name;
        type = _type;
        category = _category;
        // The default is written directly rather than through Set, so constructing a setting fires
        // no signal and applies no clamping.
        value = defaultvalue;
    }

    public static implicit operator bool(Setting s)
    {
        // Only exactly 1 counts as true, so a Number setting such as AO at 2 reads as false.
        return s.value == 1;
    }

    /// <summary>
    /// Toggle flips 0 and 1; on a Number setting it is clamped, e.g. AO at 2 gives Set(-1), which
    /// clamps to 0.
    /// </summary>
    public void Toggle() => Set(1 - value);
    public void Add(int diff) => Set(value + diff);

    public void Set(int newval)
    {
        // Example: UIScale with Set(14) stores 12 and Set(3) stores 5, and the signal fires even
        // when the value did not change.
        value = Mathf.Min(Mathf.Max(newval, min), max);
        gameSettingsChanged.Fire();
    }

    public enum SettingType
    {
        Binary,
        Number
    }
}

// Stand-in for the Unity player's scenes: each builder creates the objects that scene would hold, with their inspector values.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using VolumetricFogAndMist;
using Zenject;

public static class Scenes
{
    public const string MainMenu = "Scenes/MainMenu/MainMenu";
    public const string MainScene = "Scenes/MainScene/MainScene";
    public const string WorldMap = "Scenes/WorldMapScreen/WorldMapScreen";

    // Objects are built inactive and switched on once their inspector values are set, as a loaded scene's are.
    static readonly List<(GameObject go, bool active)> built = new List<(GameObject, bool)>();

    /// <summary>The loading screen of the scene last built (the Player reports when it closes).</summary>
    public static LoadingScreenController Loading;

    public static void Register()
    {
        EngineHost.RegisterScene(MainMenu, BuildMainMenu);
        EngineHost.RegisterScene(MainScene, BuildMainScene);
        EngineHost.RegisterScene(WorldMap, BuildWorldMap);
    }

    static GameObject Obj(string name, GameObject parent, bool active, params Type[] components)
    {
        var go = new GameObject(name);
        // Unity runs Awake and OnEnable inside AddComponent when the object is active. Switching
        // the object off first holds them back until RunContext restores its flag, by which time
        // the builder has filled in the fields.
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        foreach (var t in components) go.AddComponent(t);
        built.Add((go, active));
        return go;
    }

    static GameObject UI(string name, GameObject parent, bool active, params Type[] components)
    {
        var go = Obj(name, parent, active, typeof(RectTransform));
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// Uses the UI builder, which adds a RectTransform, when the parent already has one, so
    /// children of a canvas stay UI objects. Any other parent gets a plain object.
    /// </summary>
    static T Add<T>(GameObject parent, string name, bool active = true) where T : Component =>
        (parent != null && parent.GetComponent<RectTransform>() != null ? UI(name, parent, active, typeof(T)) : Obj(name, parent, active, typeof(T))).GetComponent<T>();

    static WelmeraButton Button(GameObject parent, string name, Action onClick, string identifier = null)
    {
        var b = UI(name, parent, true, typeof(CanvasGroup), typeof(WelmeraButton)).GetComponent<WelmeraButton>();
        // The label is the button's name. Program.Find matches buttons by the start of this text
        // when no object carries the name it looks for.
        Add<TextMeshProUGUI>(b.gameObject, "Text").text = name;
        if (onClick != null) b.onClicked.AddListener(() => onClick());
        b.Identifier = identifier;
        return b;
    }

    // The scene's objects wake with their inspector values (none of their Awake/OnEnable reads an injected member), then the
    // SceneContext runs: installers, NonLazy bindings, injection of the scene's MonoBehaviours; Start follows on the next frame.
    static void RunContext(MonoInstaller installer)
    {
        // A scene built without a loading screen, such as the world map, clears Loading so that it
        // never points at an earlier scene's screen.
        if (!built.Exists(b => b.go.GetComponent<LoadingScreenController>() != null)) Loading = null;
        var context = installer.gameObject.AddComponent<SceneContext>();
        // Turned off so that the context does not start by itself while the objects are switched
        // on below. It starts only through the Run call, once every object is active.
        context.autoRun = false;
        // Going in reverse sets each child's flag while its parent is still off. A root's Awake
        // and OnEnable then run for its whole hierarchy in one go, all fields set, much as a
        // loaded Unity scene wakes only after every object exists.
        for (int i = built.Count - 1; i >= 0; i--) built[i].go.SetActive(built[i].active);
        // The list is emptied so the next scene's builder starts afresh.
        built.Clear();
        context.Run();
        Debug.Log($"Player: scene {UnityEngine.SceneManagement.SceneManager.GetActiveScene().name} built, context run.");
    }

    // The root Canvas named "Canvas" that the code looks up, and the EventSystem its pointer checks ask.
    static GameObject UIRoot()
    {
        Obj("EventSystem", null, true, typeof(EventSystem));
        return UI("Canvas", null, true, typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
    }

    static DayNight Sun(bool enabled)
    {
        var dn = Add<DayNight>(null, "DayNight");
        dn.enabled = enabled;
        dn.sun = dn.gameObject.AddComponent<Light>();
        dn.SunColor = new Gradient();
        return dn;
    }

    static LoadingScreenController LoadingScreen(GameObject canvas)
    {
        var ls = Loading = UI("LoadingScreen", canvas, true, typeof(CanvasGroup), typeof(LoadingScreenController)).GetComponent<LoadingScreenController>();
        ls.textCanvas = UI("Texts", ls.gameObject, true, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        ls.textLoading = Add<TextMeshProUGUI>(ls.textCanvas.gameObject, "TextLoading");
        ls.textIntroCanvas = UI("Intro", ls.gameObject, true, typeof(CanvasGroup)).GetComponent<CanvasGroup>();
        ls.textIntro = Add<TextMeshProUGUI>(ls.textIntroCanvas.gameObject, "TextIntro");
        return ls;
    }

    static PageSelectionController Pages(GameObject parent, string name = "PageSelection", string prefix = "Page")
    {
        var p = Add<PageSelectionController>(parent, name);
        p.LeftButton = Button(p.gameObject, prefix + "Left", null);
        p.RightButton = Button(p.gameObject, prefix + "Right", null);
        p.Text = Add<TextMeshProUGUI>(p.gameObject, prefix + "Text");
        return p;
    }

    static Button UIButton(GameObject parent, string name, Action onClick)
    {
        var b = Add<Button>(parent, name);
        if (onClick != null) b.onClick.AddListener(() => onClick());
        return b;
    }

    static void BuildMainMenu()
    {
        var installer = Add<MainMenuSceneInstaller>(null, "SceneContext");
        Sun(true);
        Add<DioramaMapGenerator>(null, "DioramaMap");
        Add<DioramaGenerator>(null, "Diorama");
        Add<MainMenuLoad>(null, "MainMenuLoad");
        var canvas = UIRoot();
        var menu = UI("MainMenu", canvas, true, typeof(MainMenuController), typeof(AudioSource)).GetComponent<MainMenuController>();
        menu.musicSource = menu.GetComponent<AudioSource>();
        Button(menu.gameObject, "Campaign", menu.StartCampaign);
        Button(menu.gameObject, "Skirmish", menu.StartMap);
        Button(menu.gameObject, "Tutorial", menu.StartTutorial);
        Button(menu.gameObject, "Quit", menu.Quit);
        Button(menu.gameObject, "Website", null).gameObject.AddComponent<WebLinkOpener>().URL = "https://example.com/";
        // The legacy new-game dialog, closed behind its fade panel; its own button opens it.
        var fade = UI("NewGameFade", canvas, false);
        var dialog = Add<DoNewGame>(canvas, "NewGameDialog", false);
        dialog.fadepanel = fade;
        dialog.sizes = new[] { 32, 48 };
        dialog.size = 32;
        dialog.sizebuttons = new[] { UIButton(dialog.gameObject, "Size32", null), UIButton(dialog.gameObject, "Size48", null) };
        UIButton(dialog.gameObject, "NewGameGenerate", dialog.Generate);
        UIButton(dialog.gameObject, "NewGameCancel", dialog.Cancel);
        Button(menu.gameObject, "NewGame", dialog.OpenDialog);
        // The patch notes, paged by the PageSelectionController beside them.
        var notes = Pages(canvas, "Patchnotes", "Patchnotes");
        notes.gameObject.AddComponent<VersionInfoDisplay>().patchnoteDisplay = Add<TextMeshProUGUI>(notes.gameObject, "PatchnotesDisplay");
        var skirmish = Add<SkirmishSettingsScreen>(canvas, "SkirmishSettings", false);
        skirmish.PanelPresets = UI("PanelPresets", skirmish.gameObject, true);
        skirmish.PanelModifiers = UI("PanelModifiers", skirmish.gameObject, true);
        skirmish.PanelSeed = UI("PanelSeed", skirmish.gameObject, true);
        skirmish.PanelControls = UI("PanelControls", skirmish.gameObject, true);
        menu.skirmishSettingsScreen = skirmish;
        menu.loadingscreen = LoadingScreen(canvas).GetComponent<CanvasGroup>();
        RunContext(installer);
    }

    static void BuildMainScene()
    {
        var installer = Add<SceneInstaller>(null, "SceneContext");
        Add<WorldController>(null, "WorldController");
        var cam = Obj("Main Camera", null, true, typeof(Camera), typeof(PostProcessingBehaviour), typeof(CameraController));
        cam.GetComponent<PostProcessingBehaviour>().profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
        var cc = cam.GetComponent<CameraController>();
        cc.thiscamera = cam.GetComponent<Camera>();
        cc.cameraRelative = new Vector3(0, 12, -9);
        var sun = Sun(false);
        sun.fogAndMist = Add<VolumetricFog>(null, "FogAndMist");
        var weather = Obj("Weather", null, true, typeof(WeatherController), typeof(AudioSource)).GetComponent<WeatherController>();
        weather.rainAudioSource = weather.GetComponent<AudioSource>();
        Add<LinkOverlayToggler>(null, "LinkOverlayToggler");
        var box = Add<SelectionBoxController>(null, "SelectionBox");
        GameObject Corner(string name) { var c = Obj(name, box.gameObject, true); Obj("Fence", c, true, typeof(MeshFilter), typeof(MeshRenderer)); return c; }
        box.mm = Corner("mm"); box.mp = Corner("mp"); box.pp = Corner("pp"); box.pm = Corner("pm");
        // Unlike Unity prefab assets, the templates live in the scene under an inactive root, so
        // they never wake themselves.
        var prefabs = Obj("Prefabs", null, false);
        var canvas = UIRoot();
        LoadingScreen(canvas);
        Add<InfoPanelController>(canvas, "InfoPanel");
        var messages = Add<MessageSystem>(canvas, "Messages");
        messages.prefab = UI("MessagePanel", prefabs, true, typeof(MessagePanelController));
        Add<RawImage>(messages.prefab, "Icon");
        Add<TextMeshProUGUI>(messages.prefab, "Text");
        var help = Add<HelpWindowCC>(canvas, "HelpWindow", false);
        Add<RawImage>(help.gameObject, "Image");
        help.pageSelectionController = Pages(help.gameObject);
        var objectives = Add<WinLossTracker>(canvas, "Objectives");
        objectives.prefabObjective = UI("Objective", prefabs, true, typeof(TextMeshProUGUI));
        objectives.prefabObjectiveGroup = UI("ObjectiveGroup", prefabs, true);
        Add<RawImage>(objectives.prefabObjectiveGroup, "Icon");
        Button(objectives.prefabObjectiveGroup, "Help", null);
        Add<TextMeshProUGUI>(objectives.prefabObjectiveGroup, "IntroText");
        Add<TextMeshProUGUI>(objectives.prefabObjectiveGroup, "MainText");
        var save = Add<SaveScreenController>(canvas, "SaveScreen", false);
        save.ifFilename = Add<InputField>(save.gameObject, "Filename");
        save.filelist = UI("FileList", save.gameObject, true);
        save.pageSelectionController = Pages(save.gameObject);
        Button(save.gameObject, "SaveGame", save.Save);
        Button(save.gameObject, "LoadGame", save.Load);
        var settings = Panel<SettingsScreenController>(canvas, "SettingsScreen");
        settings.mainPanel = UI("MainPanel", settings.gameObject, true);
        var game = Add<GameController>(canvas, "GameMenu", false);
        Button(game.gameObject, "Save", save.ActivatePanel);
        Button(game.gameObject, "Settings", settings.ActivatePanel);
        Button(game.gameObject, "MainMenu", game.GoToMainMenu);
        Button(game.gameObject, "QuitGame", game.QuitGame);
        Button(game.gameObject, "BugReport", game.BugReport);

        // The modal panels, closed, and the HUD buttons that open them or pick a tool action (InputManager.SetAction).
        var build = BuildPanel<BuildPanel>(canvas, "BuildPanel");
        Add<DebugPanelShower>(null, "DebugPanelShower").PanelDebug = BuildPanel<DebugBuildPanel>(canvas, "DebugBuildPanel");
        var settlers = Panel<SettlerManagementScreen>(canvas, "SettlerScreen");
        settlers.SettlerPanel = UI("SettlerPanel", settlers.gameObject, true);
        settlers.pageSelectionController = Pages(settlers.gameObject);
        var tools = Panel<ToolManagementScreen>(canvas, "ToolScreen");
        tools.MainPanel = UI("MainPanel", tools.gameObject, true);
        tools.PageSelectionController = Pages(tools.gameObject);
        tools.ToolTemplate = UI("ToolTemplate", prefabs, true);
        Button(UI("ButtonPanel", tools.ToolTemplate, true), "ButtonDeconstruct", null);
        Add<TextMeshProUGUI>(UI("TitleGroup", tools.ToolTemplate, true), "Title");
        Add<RawImage>(tools.ToolTemplate, "ItemImage");
        var inventory = Panel<InventoryTrackerScreen>(canvas, "InventoryScreen");
        inventory.ChartPanel = UI("ChartPanel", inventory.gameObject, true, typeof(ChartAndGraph.GraphChart));
        inventory.TypeSelectionPanel = UI("TypeSelectionPanel", inventory.gameObject, true);
        var log = Panel<MessageLogController>(canvas, "MessageLogScreen");
        log.mainPanel = UI("MainPanel", log.gameObject, true);
        log.prefab = messages.prefab;
        log.pageSelectionController = Pages(log.gameObject);
        var tree = Panel<ProductionTreeWindowCC>(canvas, "ProductionTreeWindow");
        var rally = Add<RallyControlUI>(canvas, "RallyPanel"); // open: its NonLazy Init fills the container with buttons
        rally.container = UI("Container", rally.gameObject, true);
        var hud = UI("HUD", canvas, true);
        build.BuildMenuButton = Button(hud, "Build", build.ActivatePanel, "Build");
        Button(hud, "Menu", game.ActivatePanel, "Menu");
        foreach (var (id, action) in new[] { ("Mine", "DoMine"), ("Farm", "DoFarm"), ("Grove", "DoGrove"), ("Stockpile", "DoStockpile"),
            ("ClearZone", "DoRemoveZone"), ("CancelOrder", "DoCancelOrder"), ("Load", "DoLoad") })
            Button(hud, id, null, id).BroadcastMessageOnClick = action;
        Button(hud, "Rally", rally.ActivatePanel, "Rally");
        // The track layer is the container's own (DoDebugBuild gets it too), so the button reaches it through the container.
        Button(hud, "Track", () => installer.GetComponent<SceneContext>().Container.Resolve<TrackLayer>().ActivatePanel(), "Track")
            .gameObject.AddComponent<TrackLayerActivator>();
        Button(hud, "ProductionTree", tree.ActivatePanel, "ProductionTree");
        Button(hud, "SettlerMenu", settlers.ActivatePanel, "SettlerMenu");
        Button(hud, "ToolMenu", tools.ActivatePanel, "ToolMenu");
        Button(hud, "InventoryMenu", inventory.ActivatePanel, "InventoryMenu");
        Button(hud, "MessageLog", log.ActivatePanel, "MessageLog");
        foreach (var speed in new[] { 0, 1, 2, 3 })
            Button(hud, "Speed" + speed, null).gameObject.AddComponent<GameSpeedController>().speed = speed;
        foreach (var mode in new[] { WarningController.WarningMode.Food, WarningController.WarningMode.Drink, WarningController.WarningMode.Housing })
        {
            var warning = Add<TextMeshProUGUI>(hud, "Warning" + mode).gameObject.AddComponent<WarningController>();
            warning.mode = mode;
            warning.colorNormal = Color.white;
        }
        sun.timeDisplay = Add<TextMeshProUGUI>(hud, "Clock");
        Add<TextMeshProUGUI>(hud, "FPS").gameObject.AddComponent<FPSDisplay>();

        Add<DoFollow>(null, "DoFollow");
        Add<ScreenPositionManager>(null, "ScreenPositionManager");
        var ambience = Add<AmbienceInitialiser>(null, "Ambience");
        ambience.ambienceCenterPrefab = Obj("AmbienceCenter", prefabs, true, typeof(AudioSource));
        ambience.ambienceCoastPrefab = Obj("AmbienceCoast", prefabs, true, typeof(AudioSource));
        RunContext(installer);
    }

    /// <summary>
    /// Modal panels are built switched off, as closed panels.
    /// </summary>
    static T Panel<T>(GameObject canvas, string name) where T : ModalPanel => Add<T>(canvas, name, false);

    static T BuildPanel<T>(GameObject canvas, string name) where T : BuildPanel
    {
        var p = Panel<T>(canvas, name);
        p.categoryContainer = UI("Categories", p.gameObject, true);
        p.buttonContainer = UI("Buttons", p.gameObject, true);
        return p;
    }

    static void BuildWorldMap()
    {
        var installer = Add<WorldMapSceneInstaller>(null, "SceneContext");
        var cam = Obj("Main Camera", null, true, typeof(Camera), typeof(WorldMapCameraController));
        var wmc = cam.GetComponent<WorldMapCameraController>();
        wmc.heightmin = 8; wmc.heightmax = 20; wmc.limitx = 5; wmc.limity = 5;
        Sun(true);
        var canvas = UIRoot();
        UI("Fade", canvas, true, typeof(CanvasGroup)).GetComponent<CanvasGroup>().alpha = 0;
        Add<WorldMapInfoPanel>(canvas, "InfoPanel");
        Add<WorldMapScreenController>(null, "WorldMapScreen");
        var cargo = Add<WorldMapCargoPanel>(canvas, "CargoPanel");
        Button(canvas, "Cargo", cargo.Initialise);
        var prefabs = Obj("Prefabs", null, false);
        var island = Obj("Island", prefabs, true, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(IslandMouseSelector));
        island.GetComponent<IslandMouseSelector>().spotlight = Add<Light>(island, "Spotlight");
        island.GetComponent<BoxCollider>().size = new Vector3(1, 0.2f, 1); // the island's own square, scaled by its radius
        var map = Obj("WorldMap", null, true, typeof(MeshFilter), typeof(MeshRenderer), typeof(WorldMapGenerator), typeof(SpawnPointGenerator), typeof(MapBackgroundGenerator));
        var bg = map.GetComponent<MapBackgroundGenerator>();
        bg.islandPrefab = island;
        bg.nameobjectPrefab = Obj("IslandName", prefabs, true, typeof(TextMeshPro));
        bg.islandModifierPrefab = Obj("IslandModifier", prefabs, true, typeof(MeshFilter), typeof(MeshRenderer));
        bg.noiseFactors = new List<float> { 8, 8, 32 };
        bg.huevariationscale = 20;
        bg.borderFrames = new List<int> { 0, 2 };
        Obj("FogOfWar", null, true, typeof(MeshFilter), typeof(MeshRenderer), typeof(WMFogOfWarController));
        RunContext(installer);
    }
}

/*
 * Shows buildable object types as a two-level menu: a row of category buttons and, below it, a
 * button for each type in the selected category. InitCategories rebuilds the category row and then
 * the type buttons. Clicking a category stores it and fires the category signal. That signal
 * recolors the category buttons and, through the subscription made in Start, rebuilds the type
 * buttons. Clicking a buildable type switches the input manager to the build action for that type.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using UnityEngine.Events;
using UniRx;

public class BuildPanel : ModalPanel {

  public GameObject buttonContainer;
  public GameObject categoryContainer;
  public WelmeraButton BuildMenuButton;

  public DoBuild dobuild;
  public ObjectType type;

  /// <summary>
  /// Shown on first open; if no type has this category, the type list stays empty until another
  /// category is clicked.
  /// </summary>
  string selectedCategory = "Logistics";

  [Inject] UnlockChecker unlockChecker;
  [Inject] ObjectTypeRepo objectTypeRepo;
  [Inject] TagRepo tagRepo;
  [Inject] UIRepo uiRepo;
  [Inject] Localization localization;

  [Inject] Signal.BuildableOptionsChanged buildableOptionsChanged;
  [Inject] Signal.IconGeneratorFinished iconGeneratorFinished;
  [Inject] Signal.BuildingCategoryChanged buildingCategoryChanged;

  public virtual Vector2 PanelSize {
    get {
      return new Vector2(500, 400);
    }
  }

  public override string ButtonID() {
    return "Build";
  }

  public override void UpdateUI() {
    InitCategories();
  }

  public virtual IEnumerable<ObjectType> types() {
    // Keeps only types with a recipe that are not hidden from the user, sorted by localized name;
    // both the category row and the type buttons come from this list.
    return objectTypeRepo.All.Where(t => t.recipeInfo != null && !t.InvisibleToUser).OrderBy(t => t.localizedName);
  }

  void OnEnable() {
    InitCategories();
    // Fired after the rebuild so the icon bindings on the new buttons evaluate once more.
    iconGeneratorFinished.Fire();
  }

  void OnActivate() {
    InitCategories();
    iconGeneratorFinished.Fire();
  }

  public override void Start () {
    base.Start();
    buildingCategoryChanged.AsObservable.SubscribeVoid(UpdateBuildButtons).AddTo(this);
    gameObject.GetComponent<RectTransform>().sizeDelta = PanelSize;
  }

  public virtual void InitCategories() {
    var typesInMenu = types();
    var categories = typesInMenu.Select(t => t.Category()).Distinct().OrderBy(c=>c);



    categoryContainer.ClearChildren();
    foreach (var cat in categories) {
      AddCategoryButton(cat);
    }

    if (BuildMenuButton != null) BuildMenuButton.SetButtonHighlighted(true);

    UpdateBuildButtons();
  }

  /// <summary>
  /// Every category produced by types() needs an entry here, because the indexer in
  /// AddCategoryButton throws on a missing key.
  /// </summary>
  static Dictionary<string, string> CategoryToIcon = new Dictionary<string, string> {
    {"Food", "Food"},{"Item", "Item"},{"House", "House"},{"Actor", "People"}, {"Logistics", "Logistics"}, {"Refining", "Close"}, {"Workshop", "Build"}, {"None", "Construct"}, {"Defense", "Fight"}, {"Decoration", "House"},
  };

  void AddCategoryButton(string cat) {
    uiRepo.ButtonIcon(categoryContainer)
      .UIIcon(CategoryToIcon[cat])
      .UIDisableBackground()
      .UIDisableHighlight()
      .UIAction(() => {
        selectedCategory = cat;
        buildingCategoryChanged.Fire();
      })
      .UIHighlighted(buildingCategoryChanged, () => selectedCategory == cat)
      .UIColorImage(buildingCategoryChanged, () => selectedCategory == cat ? uiRepo.colorHighlighted : uiRepo.ColorSelected)
      .UITooltip("BuildingType." + cat);
  }

  void UpdateBuildButtons () {
    // A hidden panel (the build and debug panels share the category signal) rebuilds on OnEnable.
    if (!gameObject.activeInHierarchy) return;
    buttonContainer.ClearChildren();
    var typesInMenu = types().Where(t => t.Category() == selectedCategory).OrderBy(t=>t.localizedName);

    //finally, build the buttons from the available categories and the categorized types
    foreach (var type in typesInMenu) {
      CreateButton(type);
    }
  }

  void OnDisable () {
  }

  public virtual bool Buildable (ObjectType type ) {
    return unlockChecker.Buildable(type);
  }

  /// <summary>
  /// Evaluated once, when the button is made, so the count only changes when the buttons are
  /// rebuilt; for example, a type with 2 placed objects reads "Name (2)".
  /// </summary>
  string GetString (ObjectType t) {
    int count = tagRepo.CountObjects(t);
    if (count > 0) {
      return t.localizedName + " (" + count + ")";
    }
    return t.localizedName;
  }

  public GameObject CreateButton (ObjectType type) {
    // Icon and colors re-evaluate on each buildableOptionsChanged, and the icon also on
    // iconGeneratorFinished. Unbuildable types get the grey icon and the impossible color, and
    // clicks on them do nothing.
    return uiRepo.ButtonLabelIcon(buttonContainer)
      .UIIcon(buildableOptionsChanged, () => Buildable(type) ? type.modelInfo.icon : type.modelInfo.greyIcon)
      .UIIcon(iconGeneratorFinished, () => Buildable(type) ? type.modelInfo.icon : type.modelInfo.greyIcon)
      .UIText(GetString(type))
      .UITooltip(() => new TooltipInfo(type))
      .UIColorImage(buildableOptionsChanged, () => Buildable(type) ? uiRepo.ColorActiveText : uiRepo.colorImpossible)
      .UIColorText(buildableOptionsChanged, () => Buildable(type) ? uiRepo.ColorActiveText : uiRepo.colorImpossible)
      .UITextWidth(180)
      .UIAction(() => { if (Buildable(type)) OnClickBuildingType(type); });
  }

  public virtual void CreateBuildDo (ObjectType _type) {
    (inputManager.SetAction("DoBuild") as DoBuild).SetType(_type);
  }

  public void OnClickBuildingType (ObjectType _type) {
    type = _type;
    CreateBuildDo(_type);
  }

}

/*
 * A modal panel that charts the history of tracked inventory types. The type selection panel holds
 * one button per tracked type, showing its current amount in the type's color. Clicking a button
 * toggles the type in ShownTypes and fires InventoryTypeSelectionChanged, which redraws the chart.
 * The chart is rebuilt from InventoryTracker history on every tracker update and selection change,
 * and again in UpdateUI and Start.
 */
using System.Linq;
using ChartAndGraph;
using UniRx;
using UnityEngine;
using Zenject;

public class InventoryTrackerScreen: ModalPanel 
{
    [Inject] private InventoryTracker inventoryTracker;
    [Inject] private InventoryColorRepo colorRepo;
    [Inject] private UIRepo uIRepo;
    [Inject] private Signal.InventoryTrackerTypeAdded trackerTypeAdded;
    [Inject] private Signal.InventoryTrackerUpdate trackerUpdate;
    [Inject] private Signal.InventoryTypeSelectionChanged typeSelectionChanged;

    public GameObject ChartPanel;
    public GameObject TypeSelectionPanel;

    public Material lineMaterial;

    private GraphChart graphChart;
    /// <summary>
    /// Holds the types currently drawn in the chart. It starts empty, so nothing is plotted until
    /// the player selects a type.
    /// </summary>
    private System.Collections.Generic.List<ObjectType> ShownTypes = new System.Collections.Generic.List<ObjectType>();

    public override string ButtonID()
    {
        return "InventoryMenu";
    }

    void Awake()
    {
        graphChart = ChartPanel.GetComponent<GraphChart>();
    }
    public override void UpdateUI ()
    {
        // Fetching the chart here means UpdateUI does not depend on Awake or Start having assigned
        // it.
        graphChart = ChartPanel.GetComponent<GraphChart>();
        UpdateTypeSelection();
        UpdateChart();
    }

    public override void Start()
    {
        base.Start();
        graphChart = ChartPanel.GetComponent<GraphChart>();
        
        // A newly tracked type only rebuilds the buttons; it is not charted until the player
        // selects it.
        trackerTypeAdded.AsObservable.Subscribe(_ => UpdateTypeSelection());
        trackerUpdate.AsObservable.Subscribe(_ => UpdateChart());
        typeSelectionChanged.AsObservable.Subscribe(_ => UpdateChart());
        UpdateTypeSelection();
        UpdateChart();
    }

    
    private void UpdateTypeSelection()
    {
        // A hidden panel rebuilds in UpdateUI when it opens.
        if (!gameObject.activeInHierarchy) return;
        ExtGameObject.ClearChildren(TypeSelectionPanel);
        foreach (ObjectType t in inventoryTracker.trackedTypes)
        {
            // Builds each button from the inside out. The text re-reads the current amount on
            // every tracker update, and the button is tinted with the type's color. It shows as
            // active while the type is in ShownTypes, rechecked on every selection change.
            // Clicking it toggles the type.
            ExtGameObjectUI.UIAction(
                ExtGameObjectUI.UIActive(
                    ExtGameObjectUI.UIHighlightColor(
                        ExtGameObjectUI.UIText(
                            uIRepo.ButtonObjectType(TypeSelectionPanel, t),
                            trackerUpdate,
                            () => inventoryTracker.GetCurrentAmount(t).ToString()
                        ), 
                        colorRepo.GetColor(t)
                    ), typeSelectionChanged, 
                    () => ShownTypes.Contains(t)
                ), () => {
                    ShownTypes.Toggle(t);
                    // Firing the signal redraws the chart and refreshes the active state of every
                    // button.
                    typeSelectionChanged.Fire();
                }
            );
        }
    }

    private void UpdateChart()
    {
        graphChart.DataSource.StartBatch();
        // Deselected types lose their points but keep their category, so reselecting one reuses
        // the existing category.
        RemoveNonSelectedTypesFromChart();
        foreach (ObjectType selectedType in ShownTypes)
        {
            UpdateValuesForSelectedType(selectedType);
        }
        graphChart.DataSource.EndBatch();
    }

    void UpdateValuesForSelectedType(ObjectType t)
    {
        // Categories are keyed by type name, both here and when removing deselected types.
        if (!graphChart.DataSource.ContainsCategory(t.name))
        {
            AddTypeToChart(t);
        }
        // The category is cleared and refilled from scratch, using the history index as x. For
        // example, a history of 5, 7, 4 plots the points (0,5), (1,7) and (2,4).
        graphChart.DataSource.ClearCategory(t.name);
        int i = 0;
        foreach (int x in inventoryTracker.GetHistory(t))
        {
            graphChart.DataSource.AddPointToCategory(t.name, i++, x);
        }
    }

    private void AddTypeToChart(ObjectType t)
    {
        graphChart.DataSource.AddCategory(t.name, colorRepo.GetMaterial(t));
    }

    private void RemoveNonSelectedTypesFromChart()
    {
        foreach (string t in graphChart.DataSource.CurrentCategories().Where(t => !ShownTypes.Any(tt => tt.name == t)))
        {
            graphChart.DataSource.ClearCategory(t);
        }
    }
}

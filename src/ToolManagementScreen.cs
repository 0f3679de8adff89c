/*
 * A modal screen that shows the colony's tools four per page, highest quality first. Each tool is
 * a copy of ToolTemplate with a two-line title, an icon and a deconstruct button. The page
 * controller drives ShowPage, and Activate shows the panel and redraws the current page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class ToolManagementScreen : ModalPanel, IPageSelectionClient
{
    public GameObject ToolTemplate;
    public GameObject MainPanel;
    
    [Inject] private SelectionController selectionController;
    [Inject] private UIRepo uiRepo;
    [Inject] private ReactiveCollection<ToolCC> toolCollection;
    public PageSelectionController PageSelectionController;

    public int ToolsPerPage = 4;

    public ToolManagementScreen()
    {
    }

    public override string ButtonID()
    {
        return "ToolMenu";
    }

    /// <summary>
    /// The list is rebuilt and re-sorted by descending Quality on every access.
    /// </summary>
    private List<ToolCC> Tools
    {
        get
        {
            var tools = toolCollection.OrderByDescending(t => t.Quality).ToList();
            return tools;
        }
    }

    private List<ToolCC> ToShow(int page)
    {
        var tools = Tools;
        // Start is clamped to the list length, so a page past the end gives an empty range. With 9
        // tools, page 2 gives start 8 and count 1, and page 5 gives start 9 and count 0.
        var start = Mathf.Min(page * ToolsPerPage, tools.Count);
        return tools.GetRange(start, Mathf.Min(ToolsPerPage, tools.Count - start));
    }

    public int NumberOfPages()
    {
        // 9 tools at 4 per page give ceil(2.25) = 3 pages.
        return Mathf.CeilToInt((float) Tools.Count / ToolsPerPage);
    }

    public override void Start()
    {
        base.Start();
        this.PageSelectionController.Register(this);
    }

    public override void UpdateUI() => ShowPage(this.PageSelectionController.CurrentPage);

    public void Activate()
    {
        gameObject.SetActive(true);
        ShowPage(this.PageSelectionController.CurrentPage);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void ShowPage(int page)
    {
        MainPanel.ClearChildren();

        foreach (var _tool in ToShow(page))
        {
            var tool = _tool;
            var go = Instantiate(ToolTemplate);
            go.transform.SetParent(MainPanel.transform, false);
            SetupText(tool, go);
            SetupButtons(tool, go);
        }
    }

    private void SetupButtons(ToolCC _tool, GameObject go)
    {
        var buttonDeconstruct = go.transform.Find("ButtonPanel/ButtonDeconstruct").gameObject;
        // Each click runs ToggleComponent<DeconstructCC> on the tool's own game object, not on the
        // row.
        buttonDeconstruct.GetComponent<WelmeraButton>().onClicked
            .AddListener(() => { _tool.gameObject.ToggleComponent<DeconstructCC>(); });
    }

    private ActorCC GetActor()
    {
        return selectionController.SelectedObject?.GetComponent<ActorCC>();
    }

    private void SetupText(ToolCC tool, GameObject go)
    {
        var title = go.transform.Find("TitleGroup/Title").gameObject;
        // The title puts the capitalised quality above the tool's name and is tinted with the
        // quality colour.
        title.GetComponent<TextMeshProUGUI>().text =
            tool.TitleQuality().Capitalize() + "\n" + tool.TitleName();
        title.GetComponent<TextMeshProUGUI>().color = tool.ColorQuality();
        go.transform.Find("ItemImage").gameObject.GetComponent<RawImage>().texture = tool.Icon();
    }
}

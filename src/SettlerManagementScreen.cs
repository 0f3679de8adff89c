/*
 * A modal screen that lists the player's settlers ten per page, with a header row on top and an
 * order set by a replaceable key function. The page controller asks it for the page count and
 * calls ShowPage. ShowPage clears the panel and rebuilds it through the injected head and line
 * creators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public class SettlerManagementScreen : ModalPanel, IPageSelectionClient
{
    [Inject] private SettlerLineCreator lineCreator;
    [Inject] private SettlerHeadCreator headCreator;
    [Inject] private ReactiveCollection<ActorCC> actors;
    public GameObject SettlerPanel;

    /// <summary>
    /// The default key is the given name, with an empty string for a missing actor or meta.
    /// </summary>
    public Func<ActorCC, object> sortFunction = a => a?.Meta()?.givenname ?? string.Empty;

    public PageSelectionController pageSelectionController;
    private int SettlersPerPage = 10;

    public SettlerManagementScreen()
    {
    }

    public override string ButtonID()
    {
        return "SettlerMenu";
    }

    internal void SetSortFunction(Func<ActorCC, object> newSortFunction)
    {
        sortFunction = newSortFunction;
        pageSelectionController.SetPage(0);
    }

    /// <summary>
    /// Settlers are re-sorted on every call. If the key function throws, for example on keys that
    /// cannot be compared, the error is logged and the settlers come back unsorted.
    /// </summary>
    private List<ActorCC> SortedColonists()
    {
        try
        {
            return Faction.Player.All.OrderBy(sortFunction).ToList();
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            return Faction.Player.All.ToList();
        }
    }

    int IPageSelectionClient.NumberOfPages()
    {
        // 23 settlers at 10 per page give ceil(2.3) = 3 pages.
        return Mathf.CeilToInt(SortedColonists().Count() / (float) SettlersPerPage);
    }

    private IEnumerable<ActorCC> ToShow(int page)
    {
        return SortedColonists().GetRange(page * SettlersPerPage,
            Mathf.Min(SettlersPerPage, SortedColonists().Count - page * SettlersPerPage));
    }

    public override void Start()
    {
        base.Start();
        pageSelectionController.Register(this);
        // Registers again whenever the number of actors changes, so the page count is asked for
        // anew.
        actors.ObserveCountChanged().Subscribe(_ => { pageSelectionController.Register(this); });
    }

    public override void UpdateUI()
    {
        ((IPageSelectionClient) this).ShowPage(pageSelectionController.CurrentPage);
    }

    void IPageSelectionClient.ShowPage(int i)
    {
        SettlerPanel.ClearChildren();

        headCreator.CreateLine(SettlerPanel.transform, this);
        foreach (var actor in ToShow(i))
        {
            lineCreator.CreateLine(SettlerPanel.transform, actor);
        }
    }
}

/*
 * A modal panel that pages through the messages stored by MessageLogCollector, messagesPerPage at
 * a time, with PageSelectionController handling navigation. Each message on the current page is
 * instantiated from the prefab under mainPanel. While the panel is active, each new event redraws
 * the current page.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public class MessageLogController : ModalPanel, IPageSelectionClient
{
    [Inject] UIRepo uiRepo;
    [Inject] MessageLogCollector logCollection;
    [Inject] Signal.EventHappened eventHappened;
    [Inject] DiContainer DiContainer;
    public GameObject mainPanel;
    public GameObject prefab;
    public int messagesPerPage = 6;
    public PageSelectionController pageSelectionController;

    private int page = 1;

    public override string ButtonID ()
    {
        return "MessageLog";
    }

    void Awake()
    {
        pageSelectionController.Register(this);
        // The page is redrawn only while the panel is active. The collector subscribes separately,
        // so events that arrive while the panel is hidden still appear on the next UpdateUI.
        eventHappened.AsObservable
                     .Where(x => gameObject.activeSelf)
                     .SubscribeVoid(UpdateUI)
                     .AddTo(this);
    }

    public void Add(MessageInfo m)
    {
        GameObject msg = DiContainer.InstantiatePrefab(prefab, mainPanel.transform);
        // Messages without an icon keep the prefab's default.
        if (m.icon != null)
        {
            msg.UIIcon(m.icon);
        }
        msg.GetComponent<MessagePanelController>().Init(m.text, m.place, false);
        msg.GetComponent<MessagePanelController>().destroyOnClick = false;
    }

    public void CloseDialog() {
        gameObject.SetActive(false);
    }

    public int NumberOfPages()
    {
        // There is always at least one page. For example, 13 events at 6 per page give ceil(13/6)
        // = 3 pages, and 0 events give 1.
        return Mathf.Max(1, Mathf.CeilToInt((float)logCollection.events.Count() / messagesPerPage));
    }

    public override void UpdateUI() {
        ShowPage(page);
    }

    public void ShowPage(int i)
    {
        pageSelectionController.UpdateArrowsAndText();
        page = i;
        // Pages are numbered from 1. Page 2 at 6 per page skips 6 events and takes the next 6, and
        // a page past the end shows nothing.
        IEnumerable<MessageInfo> page_enum = logCollection.events.Skip(messagesPerPage * (i - 1)).Take(messagesPerPage);
        mainPanel.ClearChildren();
        foreach(MessageInfo m in page_enum) {
            Add(m);
        }
    }
}

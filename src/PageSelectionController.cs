/*
 * Drives a left/right pager for an IPageSelectionClient: the arrow buttons step CurrentPage within
 * the client's page count, and SetPage tells the client which page to show. A coroutine refreshes
 * the arrows and label every quarter second.
 */
using TMPro;
using UnityEngine;

public class PageSelectionController : MonoBehaviour {

    public WelmeraButton LeftButton;
    public WelmeraButton RightButton;
    public TextMeshProUGUI Text;

    public IPageSelectionClient Client;
    public int CurrentPage;


    /// <summary>
    /// Read from the client on every use; 0 while no client is registered.
    /// </summary>
    int Pages => Client?.NumberOfPages() ?? 0;

    public void Register(IPageSelectionClient _client) {
        Client = _client;
        UpdateArrowsAndText();
    }

    void Start() {
        LeftButton.onClicked.AddListener(() => {
            ChangePage(-1);
        });
        RightButton.onClicked.AddListener(() => {
            ChangePage(+1);
        });
        UpdateArrowsAndText();

        StartCoroutine(UpdateThread());
    }

    System.Collections.IEnumerator UpdateThread () {
        while (true) {
            UpdateArrowsAndText();
            yield return Util.QuarterSecond;
        }
    }

    public void ChangePage(int c) {
        // With 3 pages, page 2 plus 1 gives 3, which is rejected; with 0 pages every step is
        // rejected.
        if (CurrentPage + c < 0 || CurrentPage + c >= Pages) {
            return;
        }
        SetPage(CurrentPage + c);
    }
    /// <summary>
    /// No range check here; without a client the call does nothing.
    /// </summary>
    public void SetPage(int c) {
        if (Client != null) {
            CurrentPage = c;
            UpdateArrowsAndText();
            Client.ShowPage(CurrentPage);
        }

    }


    public void UpdateArrowsAndText() {
        LeftButton.SetButtonEnabled(CurrentPage > 0);
        RightButton.SetButtonEnabled(CurrentPage < Pages-1);
        // The label is one-based: page 0 of 3 shows 1 / 3.
        Text.text = (CurrentPage + 1) + " / " + Pages;
    }
}

/*
 * Shows the patch notes one per page through a PageSelectionController on the same object.
 * Registration waits one frame after injection and then selects the last page. Because the notes
 * are reversed on load, that last page is the first note in the file.
 */
using Zenject;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using TMPro;
using UniRx;

public class VersionInfoDisplay : MonoBehaviour, IPageSelectionClient
{
    public TextMeshProUGUI patchnoteDisplay;

    [Inject] PatchInfo versionInfo;

    [Inject]
    void Init()
    {
        Observable.TimerFrame(1).SubscribeVoid(LateInit);
    }

    void LateInit()
    {
        var pageSelectionController = GetComponent<PageSelectionController>();
        pageSelectionController.Register(this);
        pageSelectionController.SetPage(versionInfo.Patchnotes.Count-1);
    }

    public int NumberOfPages()
    {
        // The null checks return 0 while versionInfo is still unset.
        return versionInfo?.Patchnotes?.Count ?? 0;
    }

    public void ShowPage(int i)
    {
        patchnoteDisplay.text = versionInfo.Patchnotes[i];
    }
}

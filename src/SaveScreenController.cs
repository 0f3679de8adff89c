/*
 * A save and load dialog that lists existing save files in pages of 16. When it opens, it
 * registers with the page controller, shows page 0 and preselects the next free file name from the
 * saver. Clicking an entry copies its name into the filename field and fires SelectedFileChanged,
 * which moves the active highlight. Load and Save build their path from the save directory, the
 * field text and the saver's extension. Keys are locked while the dialog is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Linq;
using Signal;
using Zenject;
using System.Collections.Generic;

public class SaveScreenController : ModalPanel, IPageSelectionClient
{
    [Inject] NormalSaver saver;
    [Inject] PathLibrary pathLibrary;
    [Inject] UIRepo uiRepo;
    [Inject] SelectedFileChanged selectedFileChanged;

    public InputField ifFilename;
    public GameObject filelist;
    public PageSelectionController pageSelectionController;
    
    private int savesPerPage = 16;

    /// <summary>
    /// Holds the selected save name without its extension. While it is null, Load only logs a
    /// warning.
    /// </summary>
    private string selectedFileNameWithoutExtenion;
    
    public override string ButtonID()
    {
        return null;
    }

    void OnEnable()
    {
        if (inputManager != null)
        {
            // Keys stay locked for as long as the dialog is enabled, and OnDisable unlocks them.
            inputManager.SetKeysLocked(true);
        }
    }

    void OnDisable()
    {
        if (inputManager != null)
        {
            inputManager.SetKeysLocked(false);
        }
    }
    

    public override void UpdateUI()
    {
        pageSelectionController.Register(this);
        pageSelectionController.SetPage(0);
        SelectSaveGame(saver.FindNextAvailableFile());
    }
    
    public int NumberOfPages()
    {
        int count = saver.ListExistingSaveFiles().Count();
        // Pages here are numbered from 0. Zero saves give zero pages, and 17 saves give
        // ceil(17/16) = 2.
        return Mathf.CeilToInt((float)count / savesPerPage);
    }

    public void ShowPage(int page)
    {
        ClearFileList();        
        List<string> saves = saver.ListExistingSaveFiles().ToList();
        // Page 1 starts at entry 16, and the count is capped at what remains. For example, 20
        // saves leave 4 entries on page 1.
        foreach (string fullfile in saves.GetRange(page * savesPerPage, 
                                                   Mathf.Min(savesPerPage, saves.Count() - page * savesPerPage)))
        {
            // Removes the extension by length alone, so the listed names are expected to end with
            // it.
            string file = fullfile.Substring(0, fullfile.Length - saver.extension.Length);
            uiRepo.ButtonLabelIcon(filelist)
                      .UIIcon("file")
                      .UIAction(() => SelectSaveGame(file))
                      .UIActive(selectedFileChanged, () => file == selectedFileNameWithoutExtenion)
                      .UIText(GetDisplayName(file));
        }
    }

    private string GetDisplayName(string file)
    {
        // The display name comes from a JSON .desc file stored beside the save. Any read or parse
        // failure logs an error and falls back to the bare file name.
        string descFile = Path.Combine(pathLibrary.Directory, file + saver.extension + ".desc");
        try
        {
            string json = File.ReadAllText(descFile);
            SaveFileDesc desc = JsonUtility.FromJson<SaveFileDesc>(json);
            return desc.ToString();
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error loading info: " + descFile + "\n" + e);
            return file;
        }
    }

    void SelectSaveGame(string file)
    {
        selectedFileNameWithoutExtenion = file;
        ifFilename.text = selectedFileNameWithoutExtenion;
        selectedFileChanged.Fire();
    }
        
    void ClearFileList()
    {
        var c = new List<GameObject>();
        foreach(Transform t in filelist.transform)
        {
            c.Add(t.gameObject);
        }
        c.ForEach(Destroy);
    }
    
    public void Load()
    {
        StartCoroutine(LoadProc());
    }

    System.Collections.IEnumerator LoadProc()
    {
        if (selectedFileNameWithoutExtenion == null)
        {
            Debug.LogWarning("no file selected");
            yield break;
        }
        
        // The path uses the field text rather than the selected name, so an edited field loads the
        // typed name. The selected name only has to be non-null.
        string filename = Path.Combine(pathLibrary.Directory, ifFilename.text + saver.extension);
        ModalPanel.DeactivateAll();
        LoadingScreenController ls = FindObjectOfType<LoadingScreenController>();
        // When a loading screen exists, yielding one frame gives it a chance to render before the
        // load starts. Without one, the load runs in the same frame.
        if (ls != null)
        {
            ls.Activate();
            yield return null;
        }        

        saver.Load(filename);
    }


    public void Save()
    {
        // The field text is used both in the path, joined with '/', and as the second argument to
        // Save.
        saver.Save(this.pathLibrary.Directory + "/" + this.ifFilename.text + saver.extension, 
                   this.ifFilename.text);
        ModalPanel.DeactivateAll();
    }
}

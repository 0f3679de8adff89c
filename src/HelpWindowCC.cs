/*
 * Modal help window that loads a numbered series of tutorial textures and pages through them. Init
 * must run before any paging: it fills the image list, registers with the page selection
 * controller and selects page zero.
 */
using System.Collections.Generic;
using Zenject;
using UnityEngine.UI;
using UnityEngine;

[Bind(Bind.From.ComponentInHierarchy, Bind.As.Single, true, null, null, Bind.SceneMain)]
public class HelpWindowCC : ModalPanel, IPageSelectionClient
{
    private string helpname;
    public bool activated = false;
    public PageSelectionController pageSelectionController;
    List<UnityEngine.Texture2D> images;

    public override string ButtonID()
    {
        return "Help." + helpname;
    }

    public void Init(string _name, int _number)
    {
        activated = true;
        helpname = _name;
        images = new List<UnityEngine.Texture2D>();
        for (int i = 1; i <= _number; i++)
        {
            // Paths are the name followed by a one-based index; name "x" with number 2 loads
            // "tutorials/x1" and "tutorials/x2". A missing texture is added as null.
            UnityEngine.Texture2D loadedimage = (Resources.Load("tutorials/" + helpname + i.ToString()) as UnityEngine.Texture2D);
            images.Add(loadedimage);
        }
        pageSelectionController.Register(this);
        pageSelectionController.SetPage(0);
    }

    public int NumberOfPages()
    {
        return images.Count;
    }

    public void ShowPage(int i)
    {
        base.transform.Find("Image").GetComponent<RawImage>().texture = images[i];
    }
}

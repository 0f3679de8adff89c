/*
 * A list of ComponentInfo entries that Unity can serialize even though the entries are of
 * different subclasses. Before serialization each entry is written as its type name plus its JSON
 * into two parallel lists, and after deserialization the entries are rebuilt from those lists.
 * Init fills the collection and runs PostInit, which hands localization entries and workshop
 * recipes to the injected services, so injection has to happen before Init.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

[System.Serializable]
public class InfoCollection : List<ComponentInfo>, ISerializationCallbackReceiver
{
    [Inject]
    private Localization localization;
    [Inject]
    private WorkshopRecipeRepository recipieRepository;

    public string basefilename;
    public string name;

    [SerializeField]
    List<string> _content;
    [SerializeField]
    List<string> _types;

    public InfoCollection()
    {

    }

    public T CI<T>() where T : ComponentInfo
    {
        // Each entry is cast with as T, so entries of other types turn into null before the
        // NotNull step.
        return this.Select(ci => ci as T).NotNull().FirstOrDefault();
    }

    public IEnumerable<T> CIs<T>() where T : ComponentInfo
    {
        return this.Select(ci => ci as T).NotNull();
    }

    public virtual void PostInit()
    {
        foreach (var loc in this.CIs<LocalizationInfo>())
        {
            localization.ParseLocalizationInfo(loc);
        }

        foreach (var recipeInfo in CIs<WorkshopRecipeInfo>())
        {
            recipieRepository.Add(recipeInfo);
        }
    }

    public void Init(string _basefilename, string _name, List<ComponentInfo> _components)
    {
        name = _name;
        basefilename = _basefilename;
        this.AddRange(_components.NotNull());
        PostInit();
        // This loop runs after PostInit, so localization and recipe handling see the components
        // before they are renamed to the collection's name.
        foreach (var component in this)
        {
            component.name = name;
        }
    }


    public bool IsOfType(GameObject go)
    {
        return go?.Meta() != null && go?.Meta().type == this;
    }

    public void OnBeforeSerialize()
    {
        // _types[i] and _content[i] describe the same entry, and OnAfterDeserialize relies on that
        // pairing by index.
        _types = this.Select(e => e.GetType().Name).ToList();
        _content = this.Select(JsonUtility.ToJson).ToList();
    }

    public void OnAfterDeserialize()
    {
        for (int i = 0; i < _content.Count(); i++)
        {
            var t = System.Type.GetType(_types[i]);
            var componentInfo = JsonUtility.FromJson(_content[i], t) as ComponentInfo;
            Add(componentInfo);
        }
    }
}

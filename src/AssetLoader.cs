using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Zenject;

/// <summary>
/// A new instance is made each time it is resolved.
/// </summary>
[Bind(Bind.From.New, Bind.As.Transient, true, null, null, Bind.SceneAll)]
public class AssetLoader
{
    [Inject]
    private XMLReflectionReader                 xmlrr;
    [Inject]
    private DiContainer                         diContainer;

    /// <summary>
    /// Loads every StreamingAssets/Data/&lt;T name&gt;/**/*.xml in ordinal path order before returning;
    /// the file name is the collection's name and a missing folder loads nothing.
    /// </summary>
    public void LoadAll<T>(Action<T> callback) where T : InfoCollection
    {
        string folder = Path.GetFullPath(Path.Combine(Application.streamingAssetsPath, "Data", typeof(T).Name));
        if (!Directory.Exists(folder))
            return;
        foreach (string file in Directory.GetFiles(folder, "*.xml", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
        {
            T collection = diContainer.Instantiate<T>();
            collection.Init(Path.ChangeExtension(file, null), Path.GetFileNameWithoutExtension(file), xmlrr.XMLToComponentList<ComponentInfo>(file));
            callback(collection);
        }
    }
}

using ConcurrentCollections;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

// Information about the specific instance of the ObjectType, that is stuff common for objects in tiles and as well GameObjects in containers
[Serializable]
public class MetaInfo
{
    [Zenject.Inject]
    Pool poolInstance;

    [SerializeField]
    string _name;

    public string name { get { return _name; } }
    public string givenname;
    public List<string> mineableContentLeft;
    public int prefabNum;
    public ObjectType type { get; private set; }
    public Faction faction { get; private set; }

    [Zenject.Inject]
    ObjectTypeRepo objectTypeRepo;

    [Zenject.Inject]
    ObjectMaterialCombiner materialCombiner;

    VoxTemplate[] _Prefabs;

    public VoxTemplate[] Prefabs
    {
        get
        {
            // Prefabs are resolved lazily. They stay null when the type has no modelInfo.
            if (_Prefabs == null && type.modelInfo != null) AssignPrefabs();
            return _Prefabs;
        }
    }

    private void AssignPrefabs()
    {
        _Prefabs = type.modelInfo.Prefabs[prefabNum];
        if (_Prefabs == null) throw new NullReferenceException("_Prefabs");
        foreach (var p in _Prefabs)
        {
            materialCombiner.CheckPresent(p);
        }
    }

    /// <summary>
    /// Returns the Prefab with the highest LOD. Custom textures should be in the highest LOD
    /// </summary>
    public Texture2D Icon { get { return type.modelInfo.Prefabs[prefabNum].Last().icon;  } }

    public override string ToString()
    {
        return $"{type}, {faction}";
    }

    /// <summary>
    /// Resets every field because instances are reused from the memory pool.
    /// </summary>
    internal MetaInfo Init(string _name, ObjectType _type, Faction _faction)
    {
        givenname = null;
        mineableContentLeft = null;
        _Prefabs = null;
        this._name = _name;
        this.type = _type;
        this.faction = _faction;
        // Int Range excludes the max, so passing Count lets every prefab variant be picked, and a type with
        // a single prefab set always gets 0.
        prefabNum = UnityEngine.Random.Range(0, type.modelInfo.Prefabs.Count);
        return this;
    }

    public void SetFaction(Faction faction)
    {
        this.faction = faction;
    }

    public class Pool : MemoryPool<MetaInfo>
    {
    }
}

/*
 * Keeps one ItemStorage counter per item type and routes ship cargo operations to them. Initialize
 * fills the list at injection, and Get then finds a storage by type name. Loading adds units,
 * while Unload and UnloadAll only change unload orders, which ItemsMarkedForUnload later exposes.
 */
using System.Linq;
using UnityEngine;
using Zenject;
using System;

[System.Serializable]
[Bind(Bind.From.New, Bind.As.Transient, true)]
public class CargoHold {
    [SerializeField]
    System.Collections.Generic.List<ItemStorage> storages = new System.Collections.Generic.List<ItemStorage>();

    [Inject]
    RecipieUtil recipieUtil;
    [Inject]
    ItemTypes itemTypes;
    [Inject]
    DiContainer diContainer;
    [InjectOptional]
    InputUtil inputUtil;

    [Inject]
    void Initialize(){
        foreach(ObjectType type in itemTypes){
            var storage = diContainer.Instantiate<ItemStorage>();
            storage.type = type.name;
            storages.Add(storage);
        }
    }

    public int GetTotalLoad(){
        return storages.Select(s => s.content).Sum();
    }

    public ItemStorage Get(ObjectType type){
        return Get(type.name);
    }
    public ItemStorage Get(string type){
        // Single throws when no storage has this name, or when more than one does.
        var ret = storages.Single(e => e.type == type);
        return ret;
    }

    internal void LoadItemOrDisassembleBuilding(GameObject go) {
        var data = go.GetObjectType();
        BuildingRecipeInfo recipeInfo = data.recipeInfo;
        // A building with a recipe adds one unit per entry from BuiltFrom, so a type listed twice
        // counts twice. Anything else adds one unit of its own type.
        if (recipeInfo != null)
        {
            foreach (ObjectType type in recipieUtil.BuiltFrom(recipeInfo))
            {
                Get(type).AddUnit();
            }
        }
        else
        {
            Get(go.GetObjectType()).AddUnit();
        }
    }

    public void UnloadAll(){
        foreach(var st in storages){
            st.IssueOrderToUnloadAll();
        }
    }

    public void Unload(ObjectType type){
        // Repeats once per QuantityModifier step, or once when no InputUtil is bound. The left
        // button orders, the right button cancels, and with neither held nothing changes.
        for(int i = 0; i < (inputUtil?.QuantityModifier() ?? 1); i++){
            if(UnityEngine.Input.GetMouseButton(0)){
                Get(type).TryToIssueUnloadOrder();
            } else if (UnityEngine.Input.GetMouseButton(1)) {
                Get(type).TryToCancelUnloadOrder();
            }
        }
    }

    static bool MarkedForUnload(ItemStorage items) {
        // For example, tounload 3 with beingunloaded 1 gives 2, so the storage is listed.
        return items.tounload - items.beingunloaded > 0;
    }
    internal System.Collections.Generic.IEnumerable<ItemStorage> ItemsMarkedForUnload() {
        return storages.Where(MarkedForUnload);
    }
    

}

/*
 * Counts the units of one item type held by the ship and tracks unload orders. tounload counts
 * units ordered but not yet claimed, and beingunloaded counts units claimed by a planned unload.
 * Each change fires the cargo-changed signal.
 */
using System;
using UnityEngine;
using Zenject;

[Serializable]
public class ItemStorage {
    public string type;
    public int content;
    public int tounload;
    public int beingunloaded;

    [Inject]
    Signal.ShipCargoChanged shipCargoEvent;
    [Inject]
    Signal.ItemUnLoadedFromShip itemUnLoadedFromShip;
    [Inject]
    Signal.ItemLoadedOntoShip itemLoadedOntoShip;

    public void IssueOrderToUnloadAll(){
        // Orders every unit not already claimed. For example, content 5 with 2 claimed gives
        // tounload 3.
        tounload = content - beingunloaded;
        shipCargoEvent.Fire();
    }

    public void TryToCancelUnloadOrder() {
        if(tounload > 0) {
            tounload--;
            shipCargoEvent.Fire();
        }
    }

    public void TryToIssueUnloadOrder() {
        // Keeps tounload + beingunloaded at most content.
        if (tounload + beingunloaded < content) {
            tounload++;
            shipCargoEvent.Fire();
        }
    }

    public bool TryExecuteUnload() {
        if(content > 0) {
            content--;
            // This also drops the claim that MarkUnloadAsPlanned took.
            beingunloaded--;
            shipCargoEvent.Fire();
            itemUnLoadedFromShip.Fire();
            return true;
        } else {
            return false;
        }
    }

    internal void MarkUnloadAsPlanned() {
        beingunloaded ++;
        tounload --;
        shipCargoEvent.Fire();
    }

    internal void AddUnit() {
        content++;
        shipCargoEvent.Fire();
        itemLoadedOntoShip.Fire();
    }

    internal void CancelMarkUnloadAsPlanned() {
        tounload++;
        beingunloaded--;
        shipCargoEvent.Fire();
    }
}

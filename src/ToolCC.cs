/*
 * Represents a tool whose random quality sets its quality name, colour and effect multiplier, and
 * which an actor can equip. Equip takes it from its tile, hides and tilts it, and places it in the
 * actor's slot after unequipping the previous item. It then fires ToolChanged.
 */
using System;
using UnityEngine;
using Zenject;

public class ToolInfo : ComponentInfo {
    public string TaskType;
    public float BaseEffect;
    public override Type InstantiationType => typeof(ToolCC);
}

[Serializable]
public class ToolCC : WorldObjectController<ToolInfo> {
    public ActorCC owner;
    public float Quality;

    [Inject]private ObjectFactory objectFactory;
    [Inject]private ObjectTypeRepo objectTypeRepo;
    [Inject]private TagRepo tagRepo;
    [Inject]private Signal.ToolChanged equippedToolChanged;
    
    public virtual string TitleName() {
        return gameObject.GetObjectType().localizedName;
    }

    public Texture2D Icon() {
        return gameObject.GetObjectType().modelInfo.icon;
    }

    public int Effect {
        // Rounds BaseEffect times the quality multiplier: BaseEffect 10 at Quality 0.75 gives 12,
        // and at 0.3 gives 5.
        get { return Mathf.RoundToInt (type.BaseEffect * EffectMultiplier ()); }
    }

    public string TitleQuality() {
        // Uses the same bands as EffectMultiplier and ColorQuality: below 0.4, 0.6, 0.7 and 0.8,
        // then everything above.
        if (Quality < 0.4f) {
            return "poor";
        } else if (Quality < 0.6f) {
            return "normal";
        } else if (Quality < 0.7f) {
            return "good";
        } else if (Quality < 0.8f) {
            return "excellent";
        } else {
            return "legendary";
        }
    }

    public float EffectMultiplier() {
        if (Quality < 0.4f) {
            return 0.5f;
        } else if (Quality < 0.6f) {
            return 0.75f;
        } else if (Quality < 0.7f) {
            return 1f;
        } else if (Quality < 0.8f) {
            return 1.2f;
        } else {
            return 1.5f;
        }
    }

    public Color ColorQuality() {
        if (Quality < 0.4f) {
            return Util.ParseColor("#988B56FF");
        } else if (Quality < 0.6f) {
            return Util.ParseColor("#FFE98FFF");
        } else if (Quality < 0.7f) {
            return Util.ParseColor("#F3FF8FFF");
        } else if (Quality < 0.8f) {
            return Util.ParseColor("#A3FF8FFF");
        } else {
            return Util.ParseColor("#8FDBFFFF");
        }
    }

    public override void Init (ToolInfo _type) {
        base.Init (_type);
        // Quality is uniform over 0 to 1, so tools come out poor 40%, normal 20%, good 10%,
        // excellent 10% and legendary 20% of the time.
        Quality = UnityEngine.Random.value;
    }

    private void EquipToSlot (ActorCC actor) {
        // The previous tool or weapon is unequipped before the slot is overwritten.
        actor.workSystem.TryUnequip ();
        actor.workSystem.equippedToolOrWeapon = this;
    }

    public void Equip (ActorCC actor) {
        // Hands the tool from its tile to the actor before it is deactivated.
        tileManager.Get (gameObject, 0, 0).ProcessPickup (gameObject, actor.gameObject);
        gameObject.SetActive (false);
        gameObject.transform.localRotation = Quaternion.Euler (0, 0, 45);
        EquipToSlot (actor);
        owner = actor;
        var col = GetComponent<BoxCollider> ();
        if (col != null)
            col.enabled = owner == null;
        tagRepo.RemoveFromTagLists (gameObject);
        equippedToolChanged.Fire();
    }
}

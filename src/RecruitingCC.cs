/*
 * Runs a recruitment site. The listed actors join the player once every goods requirement is met
 * by stockpiled items and no listed enemy is still alive. InitLists supplies the three
 * collections, RequirementsMet checks them, and ExecuteRecruitment switches factions, posts a
 * message, then removes the site. For saving, actor lists become strings and the requirement
 * dictionary becomes parallel name and count lists, which are restored after loading through a
 * delayed step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public class RecruitingInfo : BuildingInfo {
    public int ClaimRange;
    public override Type InstantiationType => typeof(RecruitingCC);
}

[Serializable]
public class RecruitingCC : BuildingCC<RecruitingInfo>, ISerializationCallbackReceiver {
    [Inject]private ReactiveCollection<StockpileZoneCC> stockpileZones;
    [Inject]private ObjectDestroyer objectDestroyer;
    [Inject]private SelectionController selectionController;
    [Inject]private ObjectTypeRepo objectTypeRepo;
    [Inject]private Localization localization;
    [Inject]private Signal.EventHappened eventHappened;
    [Inject]private Signal.TamingStateChanged tamingStateChanged;

    List<ActorCC> enemiesToDefeat = new List<ActorCC>();
    List<ActorCC> actorsToRecruit = new List<ActorCC>();
    public Dictionary<ObjectType,int> goodRequirements=new Dictionary<ObjectType, int>();

    [SerializeField] List<string> _enemiesToDefeat;
    [SerializeField] List<string> _actorsToRecruit;

    [SerializeField] List<string> _requirementKeys;
    [SerializeField] List<int> _requirementValues;

    /// <summary>
    /// Null entries and dead actors are skipped, so a dead enemy counts as defeated.
    /// </summary>
    public IEnumerable<ActorCC>ValidEnemiesToDefeat=> enemiesToDefeat.NotNull().Where (e => !e.dead);
    public IEnumerable<ActorCC>ValidActorsToRecruit=> actorsToRecruit.NotNull().Where (e => !e.dead);

    public void ExecuteRecruitment() {
        if (RequirementsMet() && gameObject!=null) {
            foreach (var actor in actorsToRecruit.NotNull().Where (e => !e.dead)) {
                actor.SetFaction(Faction.Player);
                actor.ResetWorkSystem();
            }
            // The names come from ValidActorsToRecruit, the same living actors whose faction was
            // just switched.
            eventHappened.Fire( new MessageInfo {
                text = localization.Get("Message.RecruitmentSuccess") + "\n#person" +
                       ExtCollections.Cat(ValidActorsToRecruit.Select(a => a.Meta().givenname), ", "),
                icon = "Chat",
                place = tileManager.Get (gameObject, 0, 0)});

            objectDestroyer.Destroy (gameObject);
            selectionController.ClearSelection();
            tamingStateChanged.Fire();
        }
    }

    public bool RequirementsMet()
    {
        // An empty requirement dictionary combined with no living enemies makes this true.
        return goodRequirements.All(RequirementMet) && ValidEnemiesToDefeat.Count()==0;
    }

    public int CurrentItemsInStockpiles (ObjectType type) {
        // Counts matching items on every tile of every stockpile zone; for example, 3 on one tile
        // and 2 on another gives 5.
        return stockpileZones.SelectMany (z=>z.tiles).SelectMany (tile=>tile.itemsOnTile).Count(type.ObjectHasSameType);
    }
    
    
    public bool RequirementMet(KeyValuePair<ObjectType, int> r)
    {
        return CurrentItemsInStockpiles(r.Key) >= r.Value;
    }

    public void InitLists(List<ActorCC> actorsToRecruit, List<ActorCC> enemiesToDefeat, Dictionary<ObjectType, int> goodRequirements) {
        this.actorsToRecruit = actorsToRecruit;
        this.enemiesToDefeat = enemiesToDefeat;
        this.goodRequirements = goodRequirements;
    }

    public void OnBeforeSerialize () {
        // Only living enemies and recruits are written, so dead ones are dropped from the save.
        SerializationUtil.MonoBehaviourListToString(ValidEnemiesToDefeat, ref _enemiesToDefeat);
        SerializationUtil.MonoBehaviourListToString(ValidActorsToRecruit, ref _actorsToRecruit);
        _requirementKeys=new List<string>();
        _requirementValues=new List<int>();
        // Keys and counts are appended together, keeping index i of both lists paired.
        foreach (var cc in goodRequirements) {
            _requirementKeys.Add(cc.Key.name );
            _requirementValues.Add(cc.Value);
        }
    }
    public void OnAfterDeserialize () {
        this.Inject();
        // Actor references are resolved later through DelayedDeserializationBehaviour rather than
        // inside this callback.
        DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
    }

    void OnDelayedDeserialize () {
        SerializationUtil.StringToMonoBehaviourList<ActorCC>(_enemiesToDefeat, ref enemiesToDefeat);
        SerializationUtil.StringToMonoBehaviourList<ActorCC>(_actorsToRecruit, ref actorsToRecruit);
        goodRequirements = new Dictionary<ObjectType, int>();
        // Rebuilds the pairs by index; Dictionary.Add throws if two stored names resolve to the
        // same type.
        for (int i = 0; i < _requirementKeys.Count(); i++) {
            goodRequirements.Add(objectTypeRepo.Get(_requirementKeys[i]),_requirementValues[i]);
        }
    }
}

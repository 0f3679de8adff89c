/*
 * Models an actor's needs as fulfilment values between 0 and 100. NeedCollection builds one Need
 * per applicable type from NeedRepo, skipping player-only types for non-player actors and types
 * that do not affect animals for animals. Each Update moves every need by its per-minute rate and
 * refills Housing while the actor has a house. Both classes store references as strings for
 * serialization and resolve them after loading.
 */
using System;
using System.Linq;
using UnityEngine;
using Zenject;

[Serializable]
public class Need : ISerializationCallbackReceiver {
    public NeedType needtype;
    [Range(0, 100)]
    public float fulfillment;
    [Inject]private NeedRepo needRepo;

    public Need(NeedType _nt) {
        needtype = _nt;
        // New needs start partly fulfilled, at a random value between 60 and 100.
        fulfillment = UnityEngine.Random.Range(60, 100);
    }

    [SerializeField] string _needtype;

    public bool IsFulfilled => fulfillment>=needtype.lowBelow;
    public bool IsLow  => fulfillment<needtype.lowBelow;
    public bool IsCritical  => fulfillment<needtype.criticalBelow;

    public void Execute (ActorCC actor) {
        // Each call applies a sixtieth of changePerMinute, so sixty calls apply the full rate, and
        // the result stays within 0 to 100.
        fulfillment = Mathf.Clamp (fulfillment + needtype.changePerMinute/60, 0, 100);
    }

    public void Fulfill (float amount = 100) {
        fulfillment = Mathf.Clamp (fulfillment + amount, 0, 100);
    }

    public void OnBeforeSerialize () {
        _needtype = needtype.name;
    }
    public void OnAfterDeserialize () {
        this.Inject();
        needtype = needRepo.Needs.FirstOrDefault( n => n.name == _needtype);
    }
}

[Serializable]
public class NeedCollection : ISerializationCallbackReceiver {
    public NeedCollection Init (ActorCC actorCC) {
        actor = actorCC;
        CreateAllNeeds ();
        return this;
    }
    public ActorCC actor;
    public Need[] needs = new Need[0];
    public float preventsleep;

    [Inject]private NeedRepo needRepo;
    [SerializeField]string _actor;

    public Need Get (string s) {
        // SingleOrDefault returns null for a missing name and throws if two needs share that name.
        return needs.SingleOrDefault(n => n.needtype.name == s);
    }

    public void Update () {
        preventsleep--;
        foreach (var need in needs) {
            need.Execute (actor);
        }

        if (actor.house != null)
            Get ("Housing").Fulfill (100);
    }

    public void CreateAllNeeds () {
        needs = needRepo.Needs.Where(nt => !nt.onlyAffectsPlayerControlledActors || actor.faction.isPlayer)
            .Where (nt => !actor.type.Animal || nt.AffectsAnimals)
            .Select (nt => new Need (nt)).ToArray ();
    }

    public void OnBeforeSerialize () {

        SerializationUtil.MonoBehaviourToString(actor, ref _actor);
    }
    public void OnAfterDeserialize () {
        DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
    }

    void OnDelayedDeserialize () {
        SerializationUtil.StringToMonoBehaviour<ActorCC>(_actor, ref actor);
    }
}

/*
 * Holds the set of item types that something accepts, with toggling and accept-all and refuse-all
 * presets. Types are written out as names before serialization. After deserialization they are
 * looked up again through the repository, once injection has supplied it.
 */
using System;
using UnityEngine;
using Zenject;
using System.Collections.Generic;
using System.Linq;

[Serializable]
[Bind(Bind.From.New, Bind.As.Transient, true)]
public class ObjectTypeFilter : ISerializationCallbackReceiver {

    public List<ObjectType> acceptedtypes = new List<ObjectType>();

    [Inject]
    ObjectTypeRepo objectTypeRepo;
    [Inject]
    ItemTypes itemTypes;

    [SerializeField]
    List<string> _acceptedtypes;

    public bool AcceptsItem(GameObject item) {
        return AcceptsType(item.GetObjectType());
    }

    public bool AcceptsType(ObjectType type) {
        return acceptedtypes.Contains(type);
    }

    public void SetAllToAccepted() {
        // Clearing first makes the result exactly the item types, with no earlier entries left
        // over or repeated.
        acceptedtypes.Clear();
        acceptedtypes.AddRange(itemTypes);
    }

    public void SetAllToRefused() {
        acceptedtypes.Clear();
    }

    public void ToggleType(ObjectType t) {
        if (acceptedtypes.Contains(t)) {
            acceptedtypes.Remove(t);
        } else {
            acceptedtypes.Add(t);
        }
    }

    public void AddType(ObjectType objectType) {
        acceptedtypes.SafeAdd(objectType);
    }

    public void OnBeforeSerialize() {
        if (acceptedtypes == null) throw new NullReferenceException("acceptedtypes");
        _acceptedtypes = acceptedtypes.NotNull().Select(t => t.name).ToList();
    }

    public void OnAfterDeserialize() {
        // Injection must run first, because objectTypeRepo is needed to turn the stored names back
        // into types.
        ExtInjection.Inject(this);
        acceptedtypes = _acceptedtypes.Select(objectTypeRepo.Get).ToList();
    }
}

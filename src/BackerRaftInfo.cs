/*
 * Declares a component whose controller, on Start, spawns a random item type, or the default, as a
 * child of the raft. The item sits just above the raft and is reserved.
 */
using UnityEngine;
using System;

public class BackerRaftInfo : ComponentInfo
{
    public override Type InstantiationType
    {
        get
        {
            return typeof(BackerRaftCC);
        }
    }
}
public class BackerRaftCC : WorldObjectController<BackerRaftInfo>
{
    [Zenject.Inject] private ItemTypes itemTypes;
    [Zenject.Inject] private ObjectTypeRepo objectTypeRepo;
    [Zenject.Inject] private ObjectFactory objectFactory;

    public GameObject dropObject
    {
        get;
        private set;
    }
    public ObjectType objectType
    {
        get;
        private set;
    }

    void Start()
    {
        objectType = itemTypes.RandomOrDefault();
        dropObject = objectFactory.Create(objectType, gameObject);

        dropObject.SetParent(gameObject);
        dropObject.transform.localRotation = Quaternion.identity;
        // Places the item 2/12 of a unit above the raft's origin, with no rotation relative to it.
        dropObject.transform.localPosition = Vector3.up * 2 / 12;
        this.Reserve(dropObject);
    }
}

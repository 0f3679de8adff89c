/*
 * Marks an object for mining while this component exists. Start adds it to the shared collection
 * of mining jobs and places a mine marker above the model, and OnDestroy resets the scale, removes
 * the entry and destroys the marker. Mine passes this object to MiningExecutor, and HitAnimation
 * waits on the assigned waiter before restoring the scale.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using Zenject;

[Serializable]
public class MiningJobCC : WorldObjectController<ComponentInfo>
{
    [NonSerialized] public GameObject mark;
    [Inject] private ObjectFactory objectFactory;
    [Inject] private ObjectDestroyer objectDestroyer;
    [Inject] private MiningExecutor miningExecutor;
    [Inject] private ReactiveCollection<MiningJobCC> miningjobCC;
    public IEnumerator waiter;

    void OnDestroy()
    {
        this.gameObject.transform.localScale = Vector3.one;
        miningjobCC.Remove(this);
        if (mark != null && mark.Meta() != null) objectDestroyer.Destroy(mark);
    }

    public void Start()
    {
        miningjobCC.Add(this);
        mark = objectFactory.Create("markMine", 0, 0, null, 0, 0, -1, null, true);
        mark.transform.SetParent(this.gameObject.transform, false);
        // The marker is raised by the model's height, so it sits on top of the model.
        mark.transform.localPosition = this.gameObject.GetObjectType().modelInfo.Height * Vector3.up;
    }

    public Actions.Task Mine(ActorCC actor, Tile stockpiletile)
    {
        return miningExecutor.Mine(this.gameObject, actor, stockpiletile);
    }

    public IEnumerator HitAnimation()
    {
        yield return waiter;
        this.gameObject.transform.localScale = Vector3.one;
    }
}

/*
 * Base behaviour for buildings that run a crane. At Start it creates the storage, the hopper
 * collection and the crane through the DI container. Then, every 0.25 s while no job is running,
 * it asks the subclass for a new job and sends the crane to that job's target. Update moves the
 * crane each frame and, when it arrives, advances the job, dropping the job once it is FINISHED.
 * Shared helpers build entry and exit transport jobs between the hoppers and the storage.
 */
using System;
using Depot;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;
using System.Collections.Generic;

[Serializable]
public abstract class PickerCC<T> : BuildingCC<T>, ISerializationCallbackReceiver where T : PickerInfo
{
    public DepotHopperCollection hoppers;

    [NonSerialized] public DepotCrane crane;

    [SerializeField] public AbstractCraneJob currentJob;

    public DepotStorage storage;

    [Inject]
    private DiContainer diContainer;

    protected abstract AbstractCraneJob CreateJob();

    public void RegisterHopper(AbstractHopper hopper)
    {
        this.hoppers.RegisterHopper(hopper);
    }

    public virtual void Start()
    {
        this.storage = this.diContainer.InstantiateParams<DepotStorage>(this);
        this.hoppers = this.diContainer.InstantiateParams<DepotHopperCollection>(this.storage);
        this.crane = this.diContainer.InstantiateParams<DepotCrane>(this.gameObject, this.type);
        // The Where filter keeps polling from replacing a job that is still running.
        Observable.Interval(TimeSpan.FromSeconds(0.25)).Where(_ => this.currentJob == null).SubscribeVoid(this.GenerateNewJob)
            .AddTo(this);
    }

    private void GenerateNewJob()
    {
        this.currentJob = this.CreateJob();
        if (this.currentJob != null)
        {
            this.crane.MoveToTarget(this.currentJob.GetTarget());
        }
    }

    protected virtual void Update()
    {
        this.crane.Move();
        if (this.crane.arrivedAtTarget && this.currentJob != null)
        {
            // The crane field is not serialized, so the live crane is handed to the job before the
            // job advances.
            this.currentJob.crane = this.crane;
            this.currentJob.OnFinish();
            if (this.currentJob.IsFinished())
            {
                this.currentJob = null;
            }
        }
    }

    protected virtual DepotCraneTransportJob GenerateExitJob()
    {
        foreach (GameObject item in this.storage.StoredItems().AvailableElements<GameObject>())
        {
            // An exit hopper qualifies only when its tile is empty and its filter accepts the
            // item; the first item that finds such a hopper wins.
            ExitHopperCC destHopper = this.hoppers.ExitHoppers.Where(h => this.tileManager.Get(h).itemsOnTile.Count == 0).Where(h => h.typeFilter.AcceptsItem(item))
                .FirstOrDefault();
            if (destHopper != null)
            {
                return new DepotCraneTransportJob(this.crane, item, tileManager.Get(destHopper));
            }
        }
        return null;
    }

    protected virtual DepotCraneTransportJob GenerateEntryJob()
    {
        foreach (GameObject item in this.ItemsWaitingForEntry())
        {
            Tile destTile = this.storage.AvailableTiles(item.GetObjectType()).FirstOrDefault();
            if (destTile != null)
            {
                return new DepotCraneTransportJob(this.crane, item, destTile);
            }
        }
        return null;
    }

    protected virtual IEnumerable<GameObject> ItemsWaitingForEntry()
    {
        return this.hoppers.EntryHoppers.SelectMany(h => this.tileManager.Get(h).itemsOnTile).AvailableElements();
    }

    public virtual void OnBeforeSerialize() { }

    public virtual void OnAfterDeserialize()
    {
        // Jobs are not resumed after loading; the picker starts again with no job and generates a
        // new one.
        this.currentJob = null;
    }
}

/*
 * Links a hopper building to the depot storage or auto farm whose covered tiles include the
 * hopper's own tile. Start tries both links at once and again each time either injected collection
 * changes its count, so a hopper placed before its depot or farm still registers once that
 * building appears.
 */
using System.Linq;
using Zenject;
using UniRx;

public abstract class AbstractHopper : BuildingCC<DepotInfo>
{
    public DepotStorageCC depot;
    public AutoFarmCC farm;

    [Inject]
    private ReactiveCollection<DepotStorageCC> depotStorageCollection;

    [Inject]
    private ReactiveCollection<AutoFarmCC> autoFarmCollection;

    private void Start()
    {
        this.RegisterAtDepotWhenPossible();
        this.RegisterAtFarmWhenPossible();
        // Searching again on every count change picks up buildings added later, and AddTo ties
        // both subscriptions to this component's lifetime.
        this.depotStorageCollection.ObserveCountChanged().SubscribeVoid(this.RegisterAtDepotWhenPossible).AddTo(this);
        this.autoFarmCollection.ObserveCountChanged().SubscribeVoid(this.RegisterAtFarmWhenPossible).AddTo(this);
    }

    private void RegisterAtDepotWhenPossible()
    {
        this.depot = this.FindStorageDepotOnSameTile();
        if (this.depot != null)
        {
            this.depot.RegisterHopper(this);
        }
    }

    private void RegisterAtFarmWhenPossible()
    {
        this.farm = this.FindAutoFarmOnSameTile();
        if (this.farm != null)
        {
            this.farm.RegisterHopper(this);
        }
    }

    private DepotStorageCC FindStorageDepotOnSameTile()
    {
        return this.depotStorageCollection.FirstOrDefault(s => this.tileManager.GetCoveredTiles(s.gameObject).Contains(this.tileManager.Get(this)));
    }

    private AutoFarmCC FindAutoFarmOnSameTile()
    {
        return this.autoFarmCollection.FirstOrDefault(s => this.tileManager.GetCoveredTiles(s.gameObject).Contains(this.tileManager.Get(this)));
    }
}

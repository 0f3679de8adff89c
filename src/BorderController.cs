using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ChartAndGraph;
using UniRx;
using UnityEngine;
using Zenject;

[Bind (Bind.From.NewComponentOnNewGameObject, Bind.As.Single, nonlazy: false, order: 9)] public partial class BorderController: MonoBehaviour {
    [Inject]private TileManager tileManager;
    [Inject]private MapSizeInfo mapSize;
    [Inject]private ObjectFactory objectFactory;
    [Inject]private ObjectDestroyer objectDestroyer;
    [Inject]private ObjectTypeRepo objectTypeRepo;
    [Inject]private UniversalVoxelModelUpdater voxelUpdater;
    [Inject]private ReactiveCollection<ClaimCC> claimControllers;
    [Inject]private Signal.ClaimColorChangedWithSource claimColorChanged;
    [Inject]private Signal.BordersChanged bordersChanged;
    List<GameObject> bordermarkers = new List<GameObject> ();

    void Start () {
        bordersChanged.AsObservable
            .Subscribe(x => UpdateClaimsAround(x, true))
                .AddTo(this);
        claimColorChanged.AsObservable
            .Subscribe(x => UpdateClaimsAround(x,false))
            .AddTo(this);
    }

    void UpdateClaimsAround(ClaimCC cc, bool updateBorders) {
        if (cc == null || cc.gameObject == null)
        {
            return;
        }
        // Two extra tiles beyond the claim range are refreshed so neighbouring border tiles update
        // too.
        var tiles = tileManager.TilesAround (cc.gameObject, cc.type.ClaimRange + 2);
        // Every marker is removed and rebuilt, not just those near this claim.
        RemoveOldMarkers ();
        UpdateFactionControl (tiles);
        CreateMarkers ();
    }

    bool CCEnabled (ClaimCC cc) => cc.enabled;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ClaimCC GetClaimOfTile (Tile t)
        => claimControllers.NotNull ().Where (CCEnabled).Where (t.InRangeOf10)
                .OrderBy (t.Dist2).FirstOrDefault ();

    void UpdateFactionControl (IEnumerable<Tile> tiles) {
        foreach (var t in tiles) {
            var cc = GetClaimOfTile (t);
            if (cc != null) {
                t.faction = cc.faction;
                t.color = cc.color;
            } else {
                t.faction = null;
            }
        }
    }

    bool OnBorder (int x, int y) {
        // Compares only the right and upper neighbours, so each edge is tested once.
        return tileManager.Get (x, y).faction != tileManager.Get (x + 1, y).faction ||
        tileManager.Get (x, y).faction != tileManager.Get (x, y + 1).faction;
    }
    
    void RemoveOldMarkers () {
        foreach (var m in bordermarkers) {
            if (m != null)
                objectDestroyer.Destroy (m);
        };
        bordermarkers.Clear ();
    }
}

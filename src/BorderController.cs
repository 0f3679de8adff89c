/*
 * Keeps tile ownership and border markers in step with the claims. Start subscribes to the
 * borders-changed and colour-changed signals. Each event reassigns faction and colour on the tiles
 * near the firing claim. Every old marker is then destroyed, and new ones are placed across the
 * map wherever an owned tile's faction differs from the tile to its right or above. The
 * bordermarkers list is the only state kept between events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ChartAndGraph;
using UniRx;
using UnityEngine;
using Zenject;

[Bind (Bind.From.NewComponentOnNewGameObject, Bind.As.Single, false, scene: 9)] public partial class BorderController: MonoBehaviour {
    [Inject]private TileManager tileManager;
    [Inject]private MapSizeInfo mapSize;
    [Inject]private ObjectFactory objectFactory;
    [Inject]private ObjectDestroyer objectDestroyer;
    [Inject]private ObjectTypeRepo objectTypeRepo;
    [Inject]private UniversalVoxelModelUpdater voxelUpdater;
    [Inject]private ReactiveCollection<ClaimCC> claimControllers;
    [Inject]private Signal.ClaimColorChangedWithSource claimColorChanged;
    [Inject]private Signal.BordersChanged bordersChanged;
    /// <summary>
    /// Holds the markers from the last CreateMarkers pass; RemoveOldMarkers empties it before the
    /// next pass refills it.
    /// </summary>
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
        // Unity's overloaded == also treats an already destroyed GameObject as null.
        if (cc == null || cc.gameObject == null)
        {
            return;
        }
        // The range reaches two tiles past the claim range, so a claim with ClaimRange 5 refreshes
        // every tile within 7 and also reassigns edge tiles it no longer covers.
        var tiles = tileManager.TilesAround (cc.gameObject, cc.type.ClaimRange + 2);
        RemoveOldMarkers ();
        // Ownership is rewritten before CreateMarkers runs, because markers are placed from each
        // tile's faction and colour.
        UpdateFactionControl (tiles);
        CreateMarkers ();
    }

    bool CCEnabled (ClaimCC cc) => cc.enabled;

    /// <summary>
    /// Returns the enabled claim nearest by t.Dist2 among those passing t.InRangeOf10, or null when
    /// none passes.
    /// </summary>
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
                // An unclaimed tile loses its faction but keeps its last colour value.
                t.faction = null;
            }
        }
    }

    /// <summary>
    /// Only the right and upper neighbours are compared, so each shared edge is tested once, from
    /// its left or lower tile.
    /// </summary>
    bool OnBorder (int x, int y) {
        return tileManager.Get (x, y).faction != tileManager.Get (x + 1, y).faction ||
        tileManager.Get (x, y).faction != tileManager.Get (x, y + 1).faction;
    }
    
    /// <summary>
    /// One marker on every owned tile at a border, in the colour of the claim that owns it.
    /// </summary>
    void CreateMarkers () {
        var markerType = objectTypeRepo.Get ("BorderMarker");
        // Stops one short of the map edge because OnBorder reads x + 1 and y + 1.
        for (int x = 0; x < mapSize - 1; x++) {
            for (int y = 0; y < mapSize - 1; y++) {
                var t = tileManager.Get (x, y);
                if (t.faction == null || !OnBorder (x, y))
                    continue;
                var m = objectFactory.Create (markerType, x, y);
                // Uses the last prefab listed for the owning claim's colour index.
                voxelUpdater.Apply (m, markerType.modelInfo.Prefabs[t.color].Last ());
                bordermarkers.Add (m);
            }
        }
    }

    void RemoveOldMarkers () {
        foreach (var m in bordermarkers) {
            if (m != null && m.Meta () != null)
                objectDestroyer.Destroy (m);
        };
        bordermarkers.Clear ();
    }
}

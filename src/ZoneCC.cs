/*
 * Base for zones made of map tiles. It keeps its tile list in step with each tile's zone field,
 * takes tiles over from their previous zone, and deletes itself when its last tile goes. Any tile
 * change sets a flag that makes the next FixedUpdate rebuild the fence children along the zone's
 * outer edge. Each zone owns a collection of output stockpiles, drawn as arrows from its centre.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Zenject;

[System.Serializable]
public class ZoneInfo : ComponentInfo
{
    public string fencePrefab;
    public ZoneInfo(string _name, string _fencePrefab) { fencePrefab = _fencePrefab; name = _name; }
}

public abstract class ZoneCC : WorldObjectController<ZoneInfo>, IArrowCreator
{
    [Inject]
    void Init(DiContainer diContainer)
    {
        // The container creates the stockpile collection when the zone is injected.
        outputStockpiles = diContainer.Instantiate<StockpileCollection>();
    }

    public StockpileCollection outputStockpiles;
    
    [Inject]
    TaskGroupRepo taskGroupRepo;
    [Inject]
    Signal.ZoneTilesChanged tilesChanged;
    [Inject]
    Signal.ZoneRemoved zoneRemoved;

    public static int TileCount(ZoneCC zc)
    {
        return zc.tiles.Count();
    }
    
    public virtual void ToggleWorker(ActorCC ac)
    {
        // Only a zero Logistics priority is raised to 1; a higher priority is kept.
        if (ac.workSystem.taskgrouppriority[taskGroupRepo.Get("Logistics")] == 0)
        {
            ac.workSystem.taskgrouppriority.AddReplace(taskGroupRepo.Get("Logistics"), 1);
        }
    }
    
    /// <summary>
    /// Averages tile x into world x and tile y into world z: tiles (0,0) and (2,4) give (1, 0.25,
    /// 2), or y 0 when OnGround. With no tiles it returns the zero vector.
    /// </summary>
    public Vector3 GetCenter(bool OnGround = false)
    {
        Vector3 v = Vector3.zero;
        if (tiles.Count > 0)
        {
            v.x = 0;
            v.z = 0;
            foreach (Tile t in tiles)
            {
                v.x += t.x;
                v.z += t.y;
            }
            v.x /= tiles.Count;
            v.z /= tiles.Count;
            v.y = OnGround ? 0 : 0.25f;
        }
        return v;
    }
    
    public List<Tile> tiles = new List<Tile>();
    public bool requireUpdate = true;
    
    public override void Init(ZoneInfo zi)
    {
        base.Init(zi);
        Register();
    }

    public abstract bool TileValid(Tile t);

    public void Remove()
    {
        foreach (Tile t in tiles)
        {
            t.zone = null;
        }
        Unregister();
        zoneRemoved.Fire(this);
        Object.Destroy(gameObject);
    }

    public virtual void RemoveTile(Tile t)
    {
        tiles.Remove(t);
        t.zone = null;
        requireUpdate = true;
        // Removing the last tile destroys the zone through Remove, which unregisters it and fires
        // the removal signal before the tiles-changed signal fires.
        if (tiles.Count == 0)
            Remove();
        tilesChanged.Fire();
    }

    public ZoneCC AddTiles(IEnumerable<Tile> addtiles, bool checkValid = true)
    {
        // Tiles already in the zone are skipped, and validity is checked only when checkValid is
        // true.
        foreach(Tile t in addtiles.Where(t => !tiles.Contains(t) && (!checkValid || TileValid(t))))
        {
            AddTile(t);
        }
        tilesChanged.Fire();
        return this;
    }

    void AddTile(Tile t)
    {
        if (t != null)
        {
            tiles.Add(t);
            // The tile is detached from its previous zone before taking this one, which deletes
            // that zone if this was its last tile.
            t.zone?.RemoveTile(t);
            t.zone = this;
            requireUpdate = true;
        }
    }

    public void CheckSpawnFence(Tile t, int dx, int dy, int rot)
    {
        // A fence piece is placed only on sides whose neighbour tile is not in this zone, rotated
        // to face that side.
        if (!tiles.Contains(tileManager.Get(gameObject, t.x + dx, t.y + dy)))
        {
            GameObject fencePrfab = Resources.Load(type.fencePrefab) as GameObject;
            Object.Instantiate(fencePrfab, new Vector3(t.x, t.type.ChildHeight, t.y), Quaternion.AngleAxis(rot, Vector3.up), gameObject.transform);
        }
    }

    public abstract void Register();
    public abstract void Unregister();

    public void FixedUpdate()
    {
        if (requireUpdate)
        {
            requireUpdate = false;
            // Fences are rebuilt from scratch: every child is cleared, then each tile's four
            // neighbours are checked.
            gameObject.ClearChildren();
            foreach (Tile t in tiles)
            {
                CheckSpawnFence(t, -1, 0, 90);
                CheckSpawnFence(t, 1, 0, -90);
                CheckSpawnFence(t, 0, -1, 0);
                CheckSpawnFence(t, 0, 1, 180);
            }
        }
    }

    public virtual Color ArrowColor(ArrowManager am)
    {
        return am.cStockpileConnection;
    }

    public virtual void OnCreateArrows(ArrowManager am)
    {
        if (am == null) { throw new System.NullReferenceException("am"); }
        if (outputStockpiles == null) { throw new System.NullReferenceException("outputStockpiles"); }
        foreach (StockpileZoneCC ws in outputStockpiles.NotNull())
        {
            if (ws == null) { throw new System.NullReferenceException("ws"); }
            if (ws.gameObject == null) { throw new System.NullReferenceException("ws.gameObject"); }
            am.CreateArrow(ws.gameObject.transform, GetCenter(), ws.GetCenter(),ArrowColor(am));
        }
    }
}

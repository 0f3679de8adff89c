/*
 * Rebuilds every link arrow from scratch each time an arrow update request arrives. ProcessUpdate
 * first returns all current arrows to the pool. If ShowArrows allows it, it asks each stockpile
 * zone, zeppelin station, overhead conveyor and each tagged non-actor object to draw through their
 * IArrowCreator components; selected actors are asked in every case. Creators call back into
 * CreateArrow or ArrowSettlerToObject, which record each arrow so the next clear can undo it.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

[Bind(Bind.From.NewComponentOnNewGameObject, Bind.As.Single, false, null, null, Bind.SceneMain)]
public class ArrowManager : MonoBehaviour {
    /// <summary>
    /// Holds every arrow spawned since the last clear; ClearArrows walks it to despawn them, so an
    /// arrow not added here would stay on screen.
    /// </summary>
    private List<GameObject> arrows = new List<GameObject>();

    [InjectAttribute]
    private SelectionController selectionController;

    [InjectAttribute]
    private LinkOverlayToggler linkOverlayToggler;

    [InjectAttribute]
    private ReactiveCollection<StockpileZoneCC> stockpileZones;

    [InjectAttribute]
    private ReactiveCollection<ZeppelinStationCC> zeppelinStations;

    [InjectAttribute]
    private ReactiveCollection<OverheadConveyorCC> overheadConveyors;

    [InjectAttribute]
    private Signal.ArrowUpdateRequest arrowUpdateRequest;

    [InjectAttribute]
    private ArrowPool pool;

    /// <summary>
    /// Maps an arrow to the actor whose arrows list holds its renderer, so ClearArrows can take the
    /// renderer out of that list before the pooled object is reused.
    /// </summary>
    private Dictionary<GameObject, ActorCC> correspondingActor = new Dictionary<GameObject, ActorCC>();

    [InjectAttribute]
    private TagRepo tagRepo;

    internal Color cSettlerActiveTask = new Color(0.0f, 1.0f, 0.0f);
    internal Color cStockpileConnection = new Color(0.85f, 0.85f, 0.0f);
    internal Color cLogisticsConnection = new Color(0.2f, 0.65f, 0.85f);

    public class ArrowPool : MemoryPool<GameObject> { }

    /// <summary>
    /// Sideways offset applied to both ends of an arrow, to the right of its direction. A link
    /// drawn A to B and one drawn B to A get opposite offsets, so they show as two parallel lines.
    /// </summary>
    protected static float ARROW_DIST = 0.3f;

    void Start() {
        // SampleFrame(1) emits at most once per frame, so several Fire calls in the same frame
        // cause one rebuild, not several.
        arrowUpdateRequest.AsObservable.SampleFrame(1).SubscribeVoid(()=>ProcessUpdate()).AddTo(this);
    }

    private void ProcessUpdate() {
        // Each update draws everything anew, so old arrows must be released first or they would
        // pile up.
        ClearArrows();

        if(ShowArrows()) {
            foreach(StockpileZoneCC sp in stockpileZones.NotNull()) {
                CreateArrows(sp.gameObject);
            }
            foreach(ZeppelinStationCC z in zeppelinStations.NotNull()) {
                CreateArrows(z.gameObject);
            }
            foreach(OverheadConveyorCC oc in overheadConveyors.NotNull()) {
                CreateArrows(oc.gameObject);
            }
            // Objects carrying an ActorCC are left out here; actors only get arrows through the
            // selection loop below.
            foreach(GameObject o in tagRepo.AllObjects
                .NotNull()
                .Where((GameObject o) => o != null && o.GetComponent<ActorCC>() == null)
            ) {
                CreateArrows(o.gameObject);
            }
        }

        // This loop sits outside the ShowArrows check, so selected actors show their arrows even
        // while the overlay is off.
        foreach(ActorCC ac in selectionController.SelectedActors.NotNull()) {
            CreateArrows(ac.gameObject);
        }
    }

    private void ClearArrows() {
        foreach(GameObject o in this.arrows) {
            if(o != null) {
                if(this.correspondingActor.ContainsKey(o)) {
                    correspondingActor[o].arrows.Remove(o.GetComponent<ArrowRenderer>());
                    correspondingActor.Remove(o);
                }
                o.SetActive(false);
                pool.Despawn(o);
            }
        }
        this.arrows.Clear();
    }

    /// <summary>
    /// Returns true in three cases: the link overlay is toggled on, the selected object has an
    /// IArrowCreator, or the first selected tile lies in a zone.
    /// </summary>
    private bool ShowArrows() {
        if(this.linkOverlayToggler.Active) {
            return true;
        }
        GameObject o = this.selectionController.SelectedObject;
        if(o != null && o.GetComponent<IArrowCreator>() != null) {
            return true;
        }
        ZoneCC z = selectionController.SelectedTiles.NotNull().FirstOrDefault()?.zone;
        if(z != null) {
            return true;
        }
        return false;
    }

    private void CreateArrows(GameObject go) {
        foreach(IArrowCreator c in go.GetComponents<IArrowCreator>()) {
            c.OnCreateArrows(this);
        }
    }

    /// <summary>
    /// Parents the arrow to the actor so it moves with it, and registers it in both the actor's
    /// arrows list and correspondingActor; ClearArrows removes both entries later.
    /// </summary>
    internal void ArrowSettlerToObject(ActorCC ac, Vector3 end, Color color) {
        GameObject arrow = this.CreateArrow(ac.gameObject.transform, ac.gameObject.transform.position, end, color);
        ac.arrows.Add(arrow.GetComponent<ArrowRenderer>());
        correspondingActor.Add(arrow, ac);
    }

    internal GameObject CreateArrow(Transform parent, Vector3 a, Vector3 b, Color color) {
        GameObject arrow = null;
        // Keeps spawning until it gets a pooled object that Unity does not report as destroyed,
        // since destroyed objects compare equal to null.
        while(arrow == null || arrow.transform == null) {
            arrow = pool.Spawn();
        }
        
        arrow.SetParent(parent.gameObject, true);
        arrows.Add(arrow);
        // Faces from a to b. For example, a=(0,0,0) and b=(0,0,5) give identity, so
        // rot*right*ARROW_DIST is (0.3,0,0); the reverse arrow is shifted by (-0.3,0,0).
        Quaternion rot = Quaternion.LookRotation(b - a, Vector3.up);
        ArrowRenderer c = arrow.GetComponent<ArrowRenderer>();
        c.Reset();
        c.SetPositions(a+rot*Vector3.right*ARROW_DIST, b+rot*Vector3.right*ARROW_DIST);
        c.color = color;
        c.height = 0.8f;
        c.speed = 0.3f;
        arrow.SetActive(true);
        c.UpdateSegments();
        return arrow;
    }
}

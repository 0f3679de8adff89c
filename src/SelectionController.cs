/*
 * Holds the current selection: a tile list, the player's selected actors and one object.
 * SelectObject, SelectTile and SelectArea replace this state, fire SelectionChanged with it and
 * request an arrow update. A selection that ends with an object also plays a Click sound.
 * ClearSelection fires only SelectionChanged.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using UniRx;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, 9)]
public class SelectionController
{

    [Inject] private TileManager tileManager;
    [Inject] private InputManager inputManager;
    [Inject] private ReactiveCollection<ActorCC> actorCollection;
    [Inject] ReactiveCollection<ConstructionJobCC> constructionControllers;

    [Inject] Signal.SelectionChanged selectionChanged;
    [Inject] Signal.ArrowUpdateRequest arrowUpdateRequest;

	[Inject] Signal.SoundEvent soundEvent;




    public List<Tile> SelectedTiles = new List<Tile>();
    /// <summary>
    /// This one list is cleared in place on every change, so a listener that kept it from an
    /// earlier event sees it change; SelectedTiles gets a new list instead, except in
    /// ClearSelection.
    /// </summary>
    public List<ActorCC> SelectedActors = new List<ActorCC>();

    public GameObject SelectedObject;


    public void SelectObject(GameObject go)
    {
        // A null object leaves the previous selection untouched.
        if (go == null)
        {
            return;
        }
        SelectedObject = go;
        SelectedTiles = new List<Tile>() { tileManager.Get(go) };

        this.SelectedActors.Clear();
        var a = go.GetComponent<ActorCC>();
        // Only player-faction actors are added; any other object leaves the actor list empty.
        if (a != null && Faction.Player.OfFaction(a))
        {
            SelectedActors.Add(a);
        }

        selectionChanged.Fire(SelectedObject, SelectedTiles, SelectedActors);

        arrowUpdateRequest.Fire();

		if (SelectedObject != null) 
		{
			soundEvent.Fire ("Click", SelectedObject);
		}
    }

    public void SelectTile(Tile tile)
    {
        if (tile == null)
        {
            // A click with no hovered tile arrives here and clears the whole selection.
            ClearSelection();
            return;
        }
        else
        {

            this.SelectedTiles = new List<Tile>() { tile };


            // Picks the tile's zone, else the first construction job on that tile, else null.
            this.SelectedObject = tile.zone?.gameObject ?? constructionControllers.Where(cc => tileManager.Get(cc) == tile).FirstOrDefault()?.gameObject;



            SelectedActors.Clear();

            selectionChanged.Fire(SelectedObject, SelectedTiles, SelectedActors);

            arrowUpdateRequest.Fire();


			if (SelectedObject != null) 
			{
				soundEvent.Fire ("Click", SelectedObject);
			}
        }
    }

    public void SelectArea(Rect a)
    {
        Rect r = a;

        SelectedTiles = tileManager.TilesIn(r).ToList();
        SelectedObject = null;
        SelectedActors.Clear();
        selectionChanged.Fire(SelectedObject, SelectedTiles, SelectedActors);
        arrowUpdateRequest.Fire();
    }

    public void ClearSelection()
    {
        SelectedTiles.Clear();
        SelectedActors.Clear();
        SelectedObject = null;
        selectionChanged.Fire(SelectedObject, SelectedTiles, SelectedActors);
    }

}

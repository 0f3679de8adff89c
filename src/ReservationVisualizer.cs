/*
 * Draws editor gizmos for reservation state of tiles, items, actors and world-object controllers,
 * each group switched on by its own flag. Every marker is a cube coloured by
 * ReservedResources.ColorFor. Where a reserving GameObject is reported, a line joins it to the
 * marker, with both ends lifted 0.3 units.
 */
using Encore.Tools;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Helper MonoBehaviour that visualizes tile and item reservation with gizmos.
/// </summary>
[Bind(Bind.From.NewComponentOnNewGameObject, Bind.As.Single, false, null, null, Bind.SceneMain)]
public class ReservationVisualizer : MonoBehaviour
{
    /// <summary>
    /// Inspector toggles that default to false, so nothing is drawn until one is ticked.
    /// </summary>
    public bool Tiles;
    public bool Items;
    public bool Actors;
    public bool AllControllers;

    [Inject] TileManager tileManager;
    [Inject] TagRepo tagRepo;

    void OnDrawGizmos()
    {
        if (Tiles)
        {
            foreach (var tr in tileManager.tiles)
            {
                // A null row yields an empty sequence instead of throwing.
                foreach (Tile t in tr?.col.NotNull() ?? Enumerable.Empty<Tile>())
                {
                    Gizmos.color = ReservedResources.ColorFor(t);
                    // The tile is used directly as a position and in t + Vector3.up, so Tile
                    // converts implicitly to Vector3.
                    Gizmos.DrawCube(t, new Vector3(0.75f, 0.25f, 0.75f));
                    GameObject reservedBy = (ReservedResources.ReservedByGameObject(t));
                    if (reservedBy != null)
                    {
                        Gizmos.DrawLine(reservedBy.transform.position + Vector3.up * 0.3f, t + Vector3.up * 0.3f);
                    }
                }
            }
        }

        if (Items)
        {
            foreach (GameObject itemgo in tagRepo.Items)
            {
                Gizmos.color = ReservedResources.ColorFor(itemgo);
                // Item and actor cubes sit one unit up and span 0.75 to 1.25, so the line at 0.3
                // ends below the cube.
                Gizmos.DrawCube(itemgo.transform.position + Vector3.up, new Vector3(0.5f, 0.5f, 0.5f));
                GameObject reservedBy = (ReservedResources.ReservedByGameObject(itemgo));
                if (reservedBy != null)
                {
                    Gizmos.DrawLine(reservedBy.transform.position + Vector3.up * 0.3f, itemgo.transform.position + Vector3.up * 0.3f);
                }
            }
        }

        if (Actors)
        {
            // FindObjectsOfType searches the scene on every gizmo pass and returns only active
            // objects.
            foreach (ActorCC cc in FindObjectsOfType<ActorCC>())
            {
                GameObject actorgo = cc.gameObject;
                Gizmos.color = ReservedResources.ColorFor(actorgo);
                Gizmos.DrawCube(actorgo.transform.position + Vector3.up, new Vector3(0.5f, 0.5f, 0.5f));
                GameObject reservedBy = (ReservedResources.ReservedByGameObject(actorgo));
                if (reservedBy != null)
                {
                    Gizmos.DrawLine(reservedBy.transform.position + Vector3.up * 0.3f, actorgo.transform.position + Vector3.up * 0.3f);
                }
            }
        }
        
        if (AllControllers)
        {
            foreach (MetaWorldObjectController mwoc in FindObjectsOfType<MetaWorldObjectController>())
            {
                GameObject controllergo = mwoc.gameObject;
                Gizmos.color = ReservedResources.ColorFor(controllergo);
                // Controller cubes are 0.3 across, against 0.5 for items and actors, so both stay
                // visible where they overlap.
                Gizmos.DrawCube(controllergo.transform.position + Vector3.up, new Vector3(0.3f, 0.3f, 0.3f));
                GameObject reservedBy = (ReservedResources.ReservedByGameObject(controllergo));
                if (reservedBy != null)
                {
                    Gizmos.DrawLine(reservedBy.transform.position + Vector3.up * 0.3f, controllergo.transform.position + Vector3.up * 0.3f);
                }
            }
        }
    }
}

/*
 * Positions item objects on tiles. It takes a base point from the tile coordinates and a computed
 * height. On a stockpile zone or a tile holding depot storage, it then adds an offset and a turn,
 * chosen by the object's index in the tile's item list and its item's stack type. Offsets are in
 * twelfths of the item's StackDist and StackHeight.
 */
using System;
using System.Linq;
using UnityEngine;
using Zenject;

[Bind]
public class ObjectPositionManager
{
    /// <summary>
    /// Per-slot rotation for the Cross layout: slots 0 and 1 lie unturned, and slots 2 and 3 are
    /// turned 90 degrees about Y so the layers cross.
    /// </summary>
    private readonly Vector3[] CrossRotations = { new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 90, 0), new Vector3(0, 90, 0) };

    public ObjectPositionManager()
    { }

    public void UpdateHeightAndPosition(Tile tile, GameObject go, Vector3? exactPosition = null)
    {
        if (go == null || go.Meta() == null)
        {
            Debug.LogError("UpdateHeightAndPosition go is null");
            return;
        }
		Vector3 position = exactPosition == null ? new Vector3(tile.x, GetHeightForObject(tile, go), tile.y) : exactPosition.Value;

		
		// Position and rotation are set here first because each arrange method adds its offset to
		// the current position; tile x becomes world X and tile y world Z.
		go.transform.SetPositionAndRotation(position, Quaternion.identity);
        if (CanStackOn(tile))
            DoStack(tile, go);
    }

    private void DoStack(Tile tile, GameObject go)
    {
        var type = go.GetObjectType();

        // An object not in the tile's item list gets -1 and is not arranged; an index at or past
        // StackCount falls back to slot 0 and shares the first slot.
        int positionOnStack = tile.itemsOnTile.NotNull().IndexOf(go);
        if (positionOnStack >= (type.itemInfo?.StackCount ?? 1))
            positionOnStack = 0;

        if (positionOnStack >= 0)
        {
            switch (type.itemInfo.StackType)
            {
                case "Cross":
                    ArrangeCross(go, type, positionOnStack);
                    break;

                case "Beside":
                    ArrangeBeside(go, type, positionOnStack);
                    break;

                case "Pyramid":
                    ArrangePyramid(go, type, positionOnStack);
                    break;

                default:
                    break;
            }
        }
    }

    private static void ArrangePyramid(GameObject go, ObjectType type, int positionOnStack)
    {
        // Three slots sit in a row along Z on the floor, two on the next layer between them, and
        // one on top. With StackDist and StackHeight both 12, slot 4 moves by (0, 1, 0.5).
        var cornerDistances = new[] {
                            new Vector3(0,0,- type.itemInfo.StackDist / 12),
                            new Vector3(0,0, 0),
                            new Vector3(0,0, type.itemInfo.StackDist / 12),
                            new Vector3(0, type.itemInfo.StackHeight / 12, -(0.5f) * type.itemInfo.StackDist / 12),
                            new Vector3(0, type.itemInfo.StackHeight / 12, (0.5f) * type.itemInfo.StackDist / 12),
                            new Vector3(0,2 * type.itemInfo.StackHeight / 12, 0)
                            };
        go.transform.position = go.transform.position + cornerDistances[positionOnStack];
        go.transform.rotation = Quaternion.Euler(0, 0, 0);
    }

    private static void ArrangeBeside(GameObject go, ObjectType type, int positionOnStack)
    {
        // Four slots sit at the corners of a square, and a fifth is centred one layer up; with
        // StackDist 12, slot 0 moves by (-1, 0, -1).
        var cornerDistances = new[] {
                            new Vector3(-type.itemInfo.StackDist / 12,0,- type.itemInfo.StackDist  / 12),
                            new Vector3(-type.itemInfo.StackDist / 12,0, type.itemInfo.StackDist  / 12),
                            new Vector3(type.itemInfo.StackDist / 12,0,- type.itemInfo.StackDist  / 12),
                            new Vector3(type.itemInfo.StackDist / 12,0,  type.itemInfo.StackDist  / 12),
                            new Vector3(0, type.itemInfo.StackHeight / 12, 0)
        };
        go.transform.position = go.transform.position + cornerDistances[positionOnStack];
        go.transform.rotation = Quaternion.Euler(0, 0, 0);
    }

    private void ArrangeCross(GameObject go, ObjectType type, int positionOnStack)
    {
        var cornerDistances = new[] {
                            new Vector3(0,0,- type.itemInfo.StackDist / 12 / 2),
                            new Vector3(0,0, type.itemInfo.StackDist / 12 / 2),
                            new Vector3(-type.itemInfo.StackDist / 12 / 2,type.itemInfo.StackHeight / 12, 0),
                            new Vector3(type.itemInfo.StackDist / 12 / 2,type.itemInfo.StackHeight / 12, 0)
                                        };
        go.transform.position = go.transform.position + cornerDistances[positionOnStack];

        go.transform.rotation = Quaternion.Euler(CrossRotations[positionOnStack]);
    }

    private bool CanStackOn(Tile tile)
    {
        // && binds tighter than ||, so this is true for a stockpile zone, or for any tile whose
        // stuff includes a depot storage component, whatever its zone.
        return tile.zone != null && tile.zone is StockpileZoneCC || (tile.stuffOnTile.NotNull()).Any(s => s != null && s.HasComponent<DepotStorageCC>());
    }

    public float GetHeightForObject(Tile tile, GameObject go)
    {
        try
        {
            var type = go.GetObjectType();
            // -1 marks no override; an override on the object itself is returned as is, with no
            // jitter and no additions.
            if (type.modelInfo.HeightOverride != -1)
                return type.modelInfo.HeightOverride;

            var height = tile.type.ChildHeight;
            // Adds a random lift below 0.01, so items at one height do not sit exactly in the same
            // plane.
            height += UnityEngine.Random.value * 0.01f;
            // An override on anything on the tile replaces the running height and drops the
            // jitter; if several things have one, the last in the list wins.
            foreach (var s in tile.stuffOnTile.NotNull())
                if (s != null && s.GetObjectType().modelInfo.HeightOverride != -1)
                    height = s.GetObjectType().modelInfo.HeightOverride;

            // Each conveyor belt subtracts one ChildHeight, and each object other than go adds its
            // AddHeightForItems. For example, ChildHeight 0.5, jitter 0.004 and one crate adding
            // 0.3 give 0.804.
            foreach (var s in tile.stuffOnTile.NotNull())
            {
                if (s != null && s.HasComponent<ConveyorBeltCC>())
                    height -= tile.type.ChildHeight;
                if (s != go)
                    height += s.GetObjectType().baseInfo.AddHeightForItems;
            }
            return height;
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
            return 0;
        }
    }
}

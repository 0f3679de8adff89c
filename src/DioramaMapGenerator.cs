/*
 * Supplies terrain for the fixed 8 by 8 menu map by reading a hand-written height grid and mapping
 * each height to a floor type name.
 */
using UnityEngine;

public class DioramaMapGenerator : AbstractMapGenerator
{
    public static readonly int DioramaSize = 8;
    int[,] heights = {
        {3, 3, 3, 3, 3, 4, 4, 4},
        {3, 3, 3, 3, 3, 3, 3, 4},
        {3, 3, 3, 3, 3, 3, 3, 3},
        {3, 3, 3, 3, 3, 3, 3, 3},
        {2, 2, 3, 2, 2, 2, 3, 3},
        {1, 2, 2, 1, 1, 1, 2, 2},
        {1, 1, 1, 1, 1, 1, 1, 1},
        {0, 0, 1, 1, 1, 1, 0, 0},};
    string[] terrain_by_height = { "Floor_Ocean", "Floor_Water", "Floor_Sand", "Floor_Grass", "Floor_Earth" };

    public override string GetTerrainType(int x, int y)
    {
        // Points outside the map return null instead of indexing past the grid.
        if (!PointValid(x, y))
            return null;
        // Rows are stored top-down, so y is flipped. For example, y = 0 reads row 7, where x = 0
        // has height 0 ("Floor_Ocean") and x = 2 has height 1 ("Floor_Water").
        return terrain_by_height[heights[7-y, x]];
    }
}

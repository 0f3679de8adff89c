/*
 * Builds a fog-of-war overlay for the world map. Each texel of a 128x128 texture takes the island
 * nearest to it and is clear if that island is visible and opaque white if not. The mask is then
 * blurred so the edges fade.
 */
using UnityEngine;

public class WMFogOfWarController : MonoBehaviour
{
    Texture2D tex;

    public void Initialise()
    {
        WorldMap worldmap = FindObjectOfType<WorldMapGenerator>().GetWorldMap();
        int resolution = 128;
        tex = new Texture2D(resolution, resolution);
        tex.filterMode = FilterMode.Trilinear;
        tex.wrapMode = TextureWrapMode.Clamp;

        Vector2 v;
        for (float x = 0; x < resolution; x++)
        {
            for (float y = 0; y < resolution; y++)
            {
                // Dividing by resolution - 1 maps texels 0 and 127 to exactly 0 and 1, the range
                // of island positions.
                v.x = x / (resolution - 1);
                v.y = y / (resolution - 1);
                Island island = worldmap.NearestIsland(v);
                if (worldmap.Visible(island))
                {
                    tex.SetPixel((int)x, (int)y, new Color(1, 1, 1, 0));
                }
                else
                {
                    tex.SetPixel((int)x, (int)y, new Color(1, 1, 1, 1));
                }
            }
        }
        tex.Apply();
        var tex2 = Util.Blur(tex, 8);
        GetComponent<MeshRenderer>().material.mainTexture = tex2;
        // Queue 3100 comes after Unity's standard transparent queue of 3000, so the fog draws over
        // transparent objects.
        GetComponent<MeshRenderer>().material.renderQueue = 3100;
    }
}

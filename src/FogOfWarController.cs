/*
 * Draws a fog-of-war overlay across the map and clears it where player actors can see. ResetAll
 * restarts everything. It resizes the object to the map, rebuilds a flat box mesh, and creates a
 * texture with one texel per tile, all set to blocked. The update loop walks the player's actors
 * and reveals the tiles in their vision range. Revealing marks the revealed array, writes the
 * texel and makes the tile visible. The texture is uploaded once per pass. FromArray restores a
 * saved revealed array into the same structures.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Zenject;

[Bind(Bind.From.PrefabInstance, Bind.As.Single, false, "misc/FogOfWar", null, Bind.SceneMain)]
public class FogOfWarController : MonoBehaviour
{
    private Texture2D tex;
    private Color[] pixels;
    public bool[] revealed;
    public Color blocked = Color.black;
    public Color active = new Color(0, 0, 0, 0);
    [Inject] private readonly MapSizeInfo mapSize;
    [Inject] private readonly TileManager tileManager;

    // Use this for initialization
    private void Start() { ResetAll(); }

    public void ResetAll()
    {
        // Stopping the old loop first keeps two loops from running against a replaced texture.
        StopAllCoroutines();
        SetupSize();
        SetupMesh();
        SetupTexture();
        StartCoroutine(FogOfWarUpdateLoop());
    }
    private void SetupSize()
    {
        // Tile centers sit at integer coordinates, so the centre is offset by half a tile. A unit
        // mesh scaled by mapSize then spans tiles 0..mapSize-1.
        gameObject.transform.position = new Vector3(mapSize / 2 - 0.5f, 0.3f, mapSize / 2 - 0.5f);
        gameObject.transform.localScale = new Vector3(mapSize, mapSize, mapSize);
    }
    private void SetupMesh()
    {
        var msh = gameObject.GetComponent<MeshFilter>().mesh;

        msh.Clear();
        // The top face is at y 0, and copies at y -0.1 form the skirt. The triangles build the top
        // quad plus two side faces, front and left.
        msh.vertices = new Vector3[] {
            new Vector3 (-0.5f, 0f, -0.5f), new Vector3 (0.5f, 0f, -0.5f), new Vector3 (-0.5f, 0f, 0.5f),
            new Vector3 (0.5f, 0f, 0.5f), new Vector3 (-0.5f, -0.1f, -0.5f), new Vector3 (0.5f, -0.1f, -0.5f),
            new Vector3 (-0.5f, -0.1f, 0.5f), new Vector3 (0.5f, -0.1f, 0.5f)
        };
        msh.uv = new Vector2[] {
            new Vector2 (0, 0), new Vector2 (1, 0), new Vector2 (0, 1), new Vector2 (1, 1), new Vector2 (0, 0), new Vector2 (1, 0),
            new Vector2 (0, 1), new Vector2 (1, 1)
        };
        msh.triangles = new int[] { 2, 1, 0, 2, 3, 1, 0, 1, 4, 1, 5, 4, 4, 2, 0, 4, 6, 2 };
        msh.RecalculateNormals();
    }
    private void SetupTexture()
    {
        // There is one texel per tile. Clamp keeps bilinear filtering from wrapping the edges.
        tex = new Texture2D(mapSize, mapSize) { filterMode = FilterMode.Bilinear, wrapMode = TextureWrapMode.Clamp };
        pixels = tex.GetPixels();
        for (var i = 0; i < mapSize * mapSize; ++i)
        {
            pixels[i] = blocked;
        }
        // The revealed array runs parallel to pixels and uses the same row-major index.
        revealed = new bool[pixels.Length];
        GetComponent<MeshRenderer>().material.mainTexture = tex;
        // Queue 3100 draws after Unity's default transparent queue of 3000.
        GetComponent<MeshRenderer>().material.renderQueue = 3100;
    }

    private void Reveal(ActorCC ac)
    {
        if(ac != null && ac.gameObject != null)
        {
            Reveal(ac.gameObject, ac.type.VisionRange);
        }
    }



    public void Reveal(GameObject go, int range )
    {
        var tile =  tileManager.Get(go);
        if ( tile != null)
        {
            foreach (var cell in tileManager.TilesAround(go, range))
            {
                TryReveal(cell);
            }
        }
    }
    public void TryReveal(Tile tile)
    {
        if(tile == null)
        {
            throw new System.NullReferenceException("tile");
        }
        // The index is row-major. With mapSize 64, tile (3,2) maps to 2 * 64 + 3 = 131.
        var index = tile.y * mapSize + tile.x;
        // Only the first reveal changes anything, so repeated calls are cheap.
        if (!revealed[index])
        {
            revealed[index] = true;
            pixels[index] = active;
            tile.MakeVisible();
        }
    }
    internal void FromArray(bool[] _revealed)
    {
        // The given array is adopted, not copied. It needs mapSize * mapSize entries, and
        // SetupTexture must have run. Texels only reach the texture on the next loop pass.
        revealed = _revealed;
        for (var x = 0; x < mapSize; x++)
        {
            for (var y = 0; y < mapSize; y++)
            {
                var index = y * mapSize + x;
                if (revealed[index])
                {
                    pixels[index] = active;
                    tileManager.Get(x, y).MakeVisible();
                }
            }
        }
    }
    private IEnumerator FogOfWarUpdateLoop()
    {
        while (true)
        {
            // A snapshot is taken so that actors added or removed during the yields do not break
            // the iteration.
            var actors = Faction.Player.All.ToList(); // ToList prevents overrun in iterator
            foreach (var actor in actors)
            {
                if (actor != null) Reveal(actor);
                // The loop yields once per actor, which spreads the reveal work across frames.
                yield return null;
            }
            // The texture is uploaded once per pass, after all actors are processed.
            tex.SetPixels(pixels);
            tex.Apply();
            yield return Util.EverySecond;
        }
    }
}

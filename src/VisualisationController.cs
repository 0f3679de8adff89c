/*
 * Draws a per-tile color texture over the map: Activate stores a function from tile to color,
 * shows the mesh and fills the texture, and while the overlay is visible the texture is repainted
 * once a second. BuildableOverlay turns a yes/no test into transparent or dark red tiles, so only
 * unbuildable ground is tinted.
 */
using UniRx;
using UnityEngine;
using Zenject;

[Bind(Bind.From.PrefabInstance, Bind.As.Single, true,"ui/BuildableOverlay", null, Bind.SceneMain)]
public class BuildableOverlay : AbstractOverlay
{
    public Color Buildable = new Color(0, 0, 0, 0);
    public Color WarnBuildable = new Color(0.75f, 0.75f, 0f, 0.5f);
    public Color UnBuildable = new Color(0.5f, 0, 0f, 0.5f);
    
    public void Activate(System.Func<Tile, bool> _ValFunction)
    {
        base.Activate(t => _ValFunction(t) ? Buildable : UnBuildable);
    }
}

public class AbstractOverlay : MonoBehaviour
{
    private Texture2D tex;
    protected MeshRenderer meshRenderer;

    private System.Func<Tile, Color> ColorFunction;

    [Inject] private TileManager tileManager;
    [Inject] private MapSizeInfo mapSize;

    private void Awake()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        Deactivate();

        // The refresh runs only while the renderer is enabled, and AddTo ends it together with the
        // component.
        Observable.Interval(System.TimeSpan.FromSeconds(1)).Where(_ => meshRenderer.enabled).SubscribeVoid(() => UpdateTexture()).AddTo(this);
    }

    public void Deactivate()
    {
        meshRenderer.enabled = false;
    }

    public void Activate(System.Func<Tile, Color> _ColorFunction)
    {
        ColorFunction = _ColorFunction;
        meshRenderer.enabled = true;

        // For a map size of 64, the center is 31.5 on x and z and the scale is 64, raised 0.125
        // above the ground.
        transform.position = new Vector3(.5f, 0.0f, .5f) * (mapSize - 1) + Vector3.up * 0.125f;
        transform.localScale = Vector3.one * mapSize;

        UpdateTexture();
    }

    public void UpdateTexture()
    {    
        if (tex == null)
        {
            // Created once, with one pixel per tile, and point filtered so that tiles keep hard
            // edges.
            tex = new Texture2D(mapSize, mapSize, TextureFormat.RGBAHalf, false);
            tex.filterMode = FilterMode.Point;
        }

        Color[] map = tex.GetPixels();

        for (int xx = 0; xx < mapSize; xx++)
        {
            for (int yy = 0; yy < mapSize; yy++)
            {
                var tile = tileManager.Get(xx, yy);
                // Row-major indexing: the pixel index is x plus y times the map size, so tile (3,
                // 2) on a 64 map is pixel 131.
                map[xx + yy * mapSize] = ColorFunction(tile);
            }
        }

        tex.SetPixels(map);
        tex.Apply();

        meshRenderer.material.mainTexture = tex;
    }
}

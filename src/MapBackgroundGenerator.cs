/*
 * Builds the world-map background texture and the objects placed on it. A height field is made
 * from weighted Perlin noise, a grid pattern and a raised cone around each island; it is turned
 * into HSV water colours and framed by black border lines. Islands, name labels with modifier
 * icons, and link objects are spawned and tracked in lists, so each Update method first destroys
 * what it made last time. A normalized island position p maps to world coordinates 5 - 10p, so (0,
 * 0) is at (5, 5) and (1, 1) at (-5, -5).
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class MapBackgroundGenerator : MonoBehaviour
{
    public bool drawgizmo;

    Texture2D texture;

    [Header("Waterlayer")]
    [Range(0, 1)]
    public float basehue;

    [Range(0, 1)]
    public float huevariation;
    public float huevariationscale;
    [Header("Noisegeneration")]
    public List<float> noiseFactors = new List<float>();
    public float xscale = 1.0f;

    [Header("Grid")]
    public float gridStrength = 0.3f;
    public float gridDistance = 20;
    public float gridWidth = 2;

    [Header("Grid")]
    public List<int> borderFrames = new List<int>();

    public GameObject islandPrefab;
    public GameObject nameobjectPrefab;
    public GameObject islandModifierPrefab;


    [Header("Islands")]
    public float islandBackdropSize = 20;
    public float islandBackdropStrength = 0.2f;
    public float islandBaseHue = 0.5f;
    public float islandHueVariation = 0.2f;

    /// <summary>
    /// These three lists hold the spawned objects so the next update can destroy them before it
    /// spawns new ones.
    /// </summary>
    List<GameObject> nameObjects = new List<GameObject>();
    List<GameObject> islandObjects = new List<GameObject>();
    List<GameObject> arrowObjects = new List<GameObject>();

    public void Initialise()
    {
        MeshRenderer rend = gameObject.GetComponent<MeshRenderer>();
        // Without a MeshRenderer nothing is generated at all, including the island, label and link
        // objects.
        if (rend)
        {
            UpdateTexture();
            UpdateNames();
            UpdateIslands();
            UpdateArrows();
            rend.material.mainTexture = texture;
        }
    }

    public void UpdateNames()
    {
        foreach (GameObject obj in nameObjects)
        {
            Destroy(obj);
        }
        nameObjects.Clear();

        WorldMap wm = GetComponent<WorldMapGenerator>().GetWorldMap();
        // Labels are made only for visible islands, while UpdateIslands spawns an object for every
        // island.
        foreach (Island island in wm.islands.Where(wm.Visible))
        {
            MapSizeInfo mapSizeInfo = island.CreateMap().CI<MapSizeInfo>();
            // Uses the same radius as the island scale, for example Size 128 gives radius 2, so
            // the label moves 0.9 further down for larger islands.
            float radius = mapSizeInfo.Size / 64.0f;

            GameObject obj = Instantiate(nameobjectPrefab, gameObject.transform);
            obj.transform.position = new Vector3(5 - island.position.x * 10, 0.01f, 5 - island.position.y * 10 - 0.2f - 0.45f * radius);
            obj.GetComponent<TextMeshPro>().text = island.name;


            // Icons are placed in a row from -0.2 in steps of 0.2; a modifier without an icon logs
            // a warning and does not use up a slot.
            float offsetx = -0.2f;
            // Only modifiers that are ModifierInfo instances and marked Visible get an icon.
            foreach (ModifierInfo modifierInfo in island.modifiers.Select(m => m as ModifierInfo).NotNull().Where(mi => mi.Visible))
            {
                if (modifierInfo.Icon != null && modifierInfo.Icon != string.Empty)
                {
                    GameObject icon = Instantiate(islandModifierPrefab, obj.transform);
                    icon.transform.localPosition = new Vector3(offsetx, -0.175f, 0);
                    var t = Resources.Load("icons/" + modifierInfo.Icon) as Texture;
                    icon.GetComponent<MeshRenderer>().material.mainTexture = t;
                    offsetx += 0.2f;
                }
                else
                {
                    Debug.LogWarning("Missing Icon for modifier " + modifierInfo.name);
                }
            }

            nameObjects.Add(obj);
        }
    }

    public void UpdateIslands()
    {
        foreach (GameObject obj in islandObjects)
        {
            Destroy(obj);
        }
        islandObjects.Clear();

        WorldMap wm = GetComponent<WorldMapGenerator>().GetWorldMap();
        foreach (Island island in wm.islands)
        {
            GameObject obj = Instantiate(islandPrefab, gameObject.transform);
            float radius = island.CreateMap().CI<MapSizeInfo>().Size / 64.0f;
            obj.transform.localScale = Vector3.one * radius;
            obj.transform.position = new Vector3(5 - island.position.x * 10, 0.01f, 5 - island.position.y * 10);
            // The selector gets this island so that hovering and clicking act on it.
            obj.GetComponent<IslandMouseSelector>().island = island;
            islandObjects.Add(obj);
        }
    }
    public void UpdateArrows()
    {
        foreach (GameObject obj in arrowObjects)
        {
            Destroy(obj);
        }
        arrowObjects.Clear();

        WorldMap wm = GetComponent<WorldMapGenerator>().GetWorldMap();
        foreach (Island island1 in wm.islands)
        {
            foreach (Island island2 in island1.linkedIslands)
            {
                // A link is drawn only from the island with the smaller or equal x, so a pair
                // listed in both islands' linkedIslands gives one object when their x values
                // differ.
                if (island1.position.x <= island2.position.x)
                {
                    GameObject obj = Instantiate(Resources.Load("islands/links/IslandLink"), gameObject.transform) as GameObject;
                    arrowObjects.Add(obj);

                    Vector3 v1 = new Vector3(5 - island1.position.x * 10, 0.005f, 5 - island1.position.y * 10);
                    Vector3 v2 = new Vector3(5 - island2.position.x * 10, 0.005f, 5 - island2.position.y * 10);

                    obj.transform.position = (v1 + v2) / 2;
                    // The extra 45 degrees and the random 180-degree turns vary how each link
                    // texture looks without changing where it lies.
                    float orientation = Quaternion.LookRotation(v2 - v1, Vector3.up).eulerAngles.y + 45;
                    obj.transform.rotation = Quaternion.Euler(90f, orientation + (UnityEngine.Random.value > 0.5f ? 180 : 0), UnityEngine.Random.value > 0.5f ? 180 : 0);


                    // The scale is 0.65 of the distance, with a minimum of 0.75; for example a
                    // distance of 3 gives 1.95, above 1.5, so the long texture vl3 is used, and a
                    // distance of 1 is raised to 0.75 and gets l1 or l2, because the upper bound
                    // of Random.Range is exclusive.
                    float v = (v1 - v2).magnitude * 0.65f;
                    if (v < 0.75f)
                    {
                        v = 0.75f;
                    }

                    obj.transform.localScale = v * Vector3.one;
                    Texture t = null;
                    if (v > 1.5f)
                    {
                        t = Resources.Load("islands/links/vl3") as Texture;
                    }
                    else
                    {
                        t = Resources.Load("islands/links/l" + UnityEngine.Random.Range(1, 3)) as Texture;
                    }
                    obj.GetComponent<MeshRenderer>().material.mainTexture = t;
                }
            }
        }
    }

    /// <summary>
    /// Arrows are rebuilt here too, so links follow the new layout.
    /// </summary>
    public void Shuffle()
    {
        GetComponent<WorldMapGenerator>().Shuffle();
        UpdateTexture();
        UpdateNames();
        UpdateIslands();
        UpdateArrows();
        MeshRenderer rend = gameObject.GetComponent<MeshRenderer>();
        if (rend)
        {
            rend.material.mainTexture = texture;
        }
    }
    public void UpdateTexture()
    {
        WorldMap wm = GetComponent<WorldMapGenerator>().GetWorldMap();
        // The texture is square, one pixel per world map unit, and is made anew on each call.
        texture = new Texture2D(wm.size, wm.size, TextureFormat.RGB24, false);
        float[,] heights = GetBaseHeights(wm);
        AddIslands(ref heights, wm);

        Color[] colors = texture.GetPixels();
        SetColors(ref colors, heights, wm);

        foreach (int b in borderFrames)
        {
            for (int i = 0; i < wm.size; i++)
            {
                // Pixels are indexed as x + y * size, the same layout SetColors writes; the four
                // writes draw the left, right, bottom and top lines at inset b.
                colors[b + i * wm.size] = Color.black;
                colors[wm.size - 1 - b + i * wm.size] = Color.black;
                colors[i + b * wm.size] = Color.black;
                colors[i + (wm.size - 1 - b) * wm.size] = Color.black;
            }
        }

        texture.SetPixels(colors);
        texture.Apply();
    }
    public void SetColors(ref Color[] colors, float[,] heights, WorldMap wm)
    {
        for (int x = 0; x < wm.size; x++)
        {
            for (int y = 0; y < wm.size; y++)
            {
                float h = heights[x, y];
                // Subtracting 0.5 centres the noise, so the hue stays within basehue plus or minus
                // huevariation / 2; the seed shifts the noise so each world looks different.
                float hue = basehue + huevariation * (Mathf.PerlinNoise(x / huevariationscale + wm.seed, y / huevariationscale) - 0.5f);
                // Higher ground is paler and brighter: h = 0 gives saturation 74/256 and value
                // 107/256, and h = 1 gives 54/256 and 227/256.
                float saturation = (74 - 20 * h) / 256;
                float value = (107 + 120 * h) / 256;

                Color c = Color.HSVToRGB(hue, saturation, value);

                colors[x + y * wm.size] = c;
            }
        }
    }
    public void AddIslands(ref float[,] heights, WorldMap wm)
    {
        foreach (Vector2 v in wm.islands.Select(i => i.position))
        {
            // Only the square around the island, clamped to the texture, is visited; the distance
            // test below cuts it down to a circle.
            for (int x = (int)Mathf.Max(0, v.x * wm.size - islandBackdropSize); x < (int)Mathf.Min(wm.size, v.x * wm.size + islandBackdropSize); x++)
            {
                for (int y = (int)Mathf.Max(0, v.y * wm.size - islandBackdropSize); y < (int)Mathf.Min(wm.size, v.y * wm.size + islandBackdropSize); y++)
                {
                    float sqdistance = ((v.x * wm.size - x) * (v.x * wm.size - x) + (v.y * wm.size - y) * (v.y * wm.size - y));
                    if (sqdistance < islandBackdropSize * islandBackdropSize)
                    {
                        // Height rises linearly toward the centre: with size 20 and strength 0.2,
                        // a pixel 10 away gains 0.1, and overlapping islands add their amounts.
                        heights[x, y] += islandBackdropStrength * (1.0f - Mathf.Sqrt(sqdistance) / islandBackdropSize);
                    }

                }
            }
        }
    }

    public float[,] GetBaseHeights(WorldMap wm)
    {
        float[,] result = new float[wm.size, wm.size];
        // The weights add up to 1, so the noise sum stays in Perlin's range before the grid is
        // subtracted.
        Dictionary<float, float> possibilities =
            noiseFactors.Distinct().ToDictionary(v => v, v => noiseFactors.Where(x => x == v).Count() / (float)noiseFactors.Count);


        for (int x = 0; x < wm.size; x++)
        {
            for (int y = 0; y < wm.size; y++)
            {
                foreach (KeyValuePair<float, float> kvp in possibilities)
                {
                    // xscale stretches the noise along x only, and the seed shifts it along x.
                    result[x, y] += kvp.Value * Mathf.PerlinNoise(x * xscale / kvp.Key + wm.seed, y / kvp.Key);
                }

                // Grid lines lower the height: with distance 20 and width 2, columns and rows 0,
                // 1, 20, 21 and so on are darkened.
                if (x % gridDistance < gridWidth || y % gridDistance < gridWidth)
                {
                    result[x, y] -= gridStrength;
                }
            }
        }
        return result;
    }
}

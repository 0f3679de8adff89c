/*
 * Writes a Graphviz digraph of how object types relate: what is mined from what, what buildings
 * are built from, what workshops make from which inputs, and which terrain types spawn which
 * objects. It then adds one styled node for each type named in an edge. The text grows in one
 * string passed by ref through the Add methods. Their order matters, because AddSpawnInfo only
 * looks at types already collected by the earlier steps. The export runs five frames after
 * injection and writes to the graph file, creating its directory first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, false, null, null, Bind.SceneMenu)]
public class ObjectTreeExporter
{
    [Inject] private PathLibrary pathLibrary;
    [Inject] private MapModifierRepo mapModifierRepo;
    [Inject] private ObjectTypeRepo objectTypeRepo;
    [Inject] private RecipieUtil recipieUtil;
    [Inject] private Localization localization;

    public ObjectTreeExporter()
    { }

    [Inject]
    public void Init()
    {
        // Waits five frames before exporting, so the export does not run inside the injection
        // call.
        Observable.TimerFrame(5).SubscribeVoid(Export);
    }

    public void Export()
    {
        try
        {
            Debug.Log("ObjectTreeExporter.Export");
            var ret = GenerateHeader();
            // Collects every type name used in an edge; duplicates are expected and are removed
            // when the nodes are written.
            var usedObjectTypes = new List<string>();
            AddMineableObjects(ref ret, ref usedObjectTypes);
            AddConstructionRecipies(ref ret, ref usedObjectTypes);
            AddWorkshopRecipies(ref ret, ref usedObjectTypes);
            AddSpawnInfo(ref ret, ref usedObjectTypes);
            AddObjectNodes(ref ret, usedObjectTypes);
            ret += GenerateFooter();
            Directory.CreateDirectory(pathLibrary.Directory);
            File.WriteAllText(pathLibrary.GraphFile, ret);
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
    }

    private string GenerateHeader()
    {
        // Default styling for every edge and node: a fully transparent background, grey edges, and
        // dark filled boxes with grey text.
        return "digraph g { \n" +
                "graph[bgcolor=\"#00000000\"]\n" +
                "edge[color=\"#888888\"]\n" +
                "node [shape=box, style=\"filled\", fillcolor=\"#111111\", color=\"#555555\", fontcolor=\"#999999\", fontname=\"Liberation Sans\", fontsize=\"20\"]\n"
        ;
    }

    private string GenerateFooter()
    {
        return "}\n";
    }

    private void AddObjectNodes(ref string ret, List<string> usedObjectTypes)
    {
        // Names are looked up lower-cased to match the repository keys; Distinct is
        // case-sensitive, so names that differ only in case become separate nodes.
        foreach (var d in usedObjectTypes.Distinct().OrderBy(t => t))
        {
            try
            {
                // Sets the fill colour by kind: items pale yellow, workshops pale blue, buildings
                // and building recipes pale red, and other known types grey. Names that are not
                // found keep a slightly darker grey. The colour is only used for nodes without an
                // icon.
                Color fillColor = new Color(0.75f, 0.75f, 0.75f);
                ObjectType objectType = null;
                if (objectTypeRepo.objecttypes.ContainsKey(d.ToLower()))
                {
                    objectType = objectTypeRepo.Get(d.ToLower());
                    if (objectType.IsItem)
                    {
                        fillColor = new Color(1.0f, 1.0f, 0.8f);
                    }
                    else if (objectType.CI<AbstractWorkshopInfo>() != null)
                    {
                        fillColor = new Color(0.85f, 0.85f, 1.0f);
                    }
                    else if (objectType.CI<BuildingInfo>() != null || objectType.CI<BuildingRecipeInfo>() != null)
                    {
                        fillColor = new Color(1.0f, 0.85f, 0.85f);
                    }
                    else
                    {
                        fillColor = new Color(0.8f, 0.8f, 0.8f);
                    }

                    // These extra edges tie types to fixed category nodes: Food, Drink, Housing,
                    // Defense, a tool's task type, and Farms for crops.
                    if (objectType.IsFood)
                        ret += d + " -> Food\n";

                    if (objectType.IsDrink)
                        ret += d + " -> Drink\n";

                    if (objectType.CI<ToolInfo>() != null)
                        ret += d + " -> " + objectType.CI<ToolInfo>().TaskType + "\n";

                    if (objectType.CI<HouseInfo>() != null)
                        ret += d + " -> Housing\n";

                    if (objectType.CI<TowerInfo>() != null)
                        ret += d + " -> Defense\n";

                    if (objectType.CI<PlantInfo>() != null && objectType.CI<PlantInfo>().IsCrop)
                        ret += "Farms -> " + d + "\n";
                }
                else
                {
                    Debug.LogWarning("type not found for " + d);
                }

                // When the English text is missing, the label falls back to the name with a
                // leading question mark.
                var localized = localization.allDicts["English"].SafeGetByKey("ObjectType." + d);
                if (localized == null) {
                    localized = "?" + d;
                }

                var iconFile = pathLibrary.IconFileBase + "/" + d + ".png";
                // With an icon, the node uses an HTML-like label holding the image and the type's
                // localizedName, which is empty when the type was not found; the English text is
                // not used there.
                if (File.Exists(iconFile))
                {
                    var img = "<img src=\"" + iconFile + "\"></img>";
                    ret += d + "[label=< <table border=\"0\"><tr><td fixedsize=\"true\" width=\"128\" height=\"128\">" + img + "</td></tr><tr><td>" + objectType?.localizedName + "</td></tr></table> >];\n";
                }
                else
                {
                    Debug.LogWarning("Missing image for " + d);
                    ret += d + " [label=\"" + localized + "\"  shape=\"record\" fillcolor=\"#" + ColorUtility.ToHtmlStringRGB(fillColor) + "\" ]\n";
                }

            }
            catch (Exception ex)
            {
                // A type that fails is logged and skipped, so the rest of the graph is still
                // written.
                Debug.LogWarning("Cannot export type " + d);
                Debug.LogError(ex);
            }
        }
    }

    private void AddSpawnInfo(ref string ret, ref List<string> usedObjectTypes)
    {
        foreach (var ot in objectTypeRepo.All)
        {
            // Only types already used by earlier edges are considered, which is why this step runs
            // after the recipe steps.
            if (!usedObjectTypes.Contains(ot.name))
                continue;
            try
            {
                var sp = ot.CI<SpawnerInfo>();
                if (sp == null || sp.SpawnTiles == null)
                    continue;
                var foundMods = new List<string>();
                // For each spawn tile value, every terrain-type modifier whose FloorByHeight
                // contains it gives an edge from that modifier; duplicate modifiers are removed
                // before writing.
                foreach (var mf in sp.SpawnTiles) {
                    // Re-adding a name that is already in the list does no harm, because the nodes
                    // are deduplicated later.
                    usedObjectTypes.Add(ot.name);
                    foreach (var m in mapModifierRepo.GetModifiersFromGroup("TerrainType"))
                        if (m.CI<TerrainInfo>().FloorByHeight.Contains(mf))
                            foundMods.Add(m.name);
                }
                foreach (var m in foundMods.Distinct())
                    ret += m + "->" + ot.name + "\n";
            }
            catch (Exception) {
                Debug.LogError("Error exporting AddSpawnInfo for " + ot.name);
            }
        }
    }

    private void AddWorkshopRecipies(ref string ret, ref List<string> usedObjectTypes)
    {
        foreach (var ot in objectTypeRepo.All)
        {
            try
            {
                var wksp = ot.CI<AbstractWorkshopInfo>();
                if (wksp == null)
                    continue;

                // Each recipe gives an edge from the workshop to its output and one from each
                // distinct input to that output.
                foreach (var rec in wksp.recipies) {
                    usedObjectTypes.Add(ot.name);
                    usedObjectTypes.Add(rec.output.name);
                    ret += ot.name + "->" + rec.output.name + "\n";
                    foreach (var inp in rec.inputs.Distinct()) {
                        usedObjectTypes.Add(inp.name);
                        ret += inp.name + "->" + rec.output.name + "\n";
                    }
                }
            }
            catch (Exception)
            {
                Debug.LogError("Error exporting WorkshopRecipies for " + ot.name);
            }
        }
    }

    private void AddConstructionRecipies(ref string ret, ref List<string> usedObjectTypes)
    {
        foreach (var ot in objectTypeRepo.All)
        {
            // Types hidden from the user get no construction edges.
            if (ot.InvisibleToUser)
                continue;

            try
            {
                var reci = ot.CI<BuildingRecipeInfo>();
                if (reci == null)
                    continue;
                // Each distinct source that the recipe util reports for the recipe gives one edge
                // to the built type.
                var builtFrom = recipieUtil.BuiltFrom(reci);
                foreach (var bf in builtFrom.Distinct())
                {
                    usedObjectTypes.Add(bf.name);
                    usedObjectTypes.Add(ot.name);
                    ret += bf.name + "->" + ot.name + "\n";
                }
            }
            catch (Exception)
            {
                Debug.LogError("Error exporting recipies for " + ot.name);
            }
        }
    }

    private void AddMineableObjects(ref string ret, ref List<string> usedObjectTypes)
    {
        foreach (var ot in objectTypeRepo.All)
        {
            try
            {
                var mined = ot.CI<MineableInfo>();
                if (mined == null)
                    continue;

                // The minesto string is parsed into type names; each distinct name gets an edge
                // from the mineable info's name.
                var types = Util.ParseRecipieString(mined.minesto);

                foreach (var t in Enumerable.Distinct(types))
                {
                    usedObjectTypes.Add(ot.name);
                    usedObjectTypes.Add(t);
                    ret += mined.name + "->" + t + "\n";
                }
            }
            catch (Exception)
            {
                Debug.LogError("Error exporting Mineable for " + ot.name);
            }
        }
    }
}

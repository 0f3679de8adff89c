/*
 * Expands short hash tags in text into tinted TextMeshPro sprite tags, with Parse walking one
 * shared lookup table.
 */
using System.Collections.Generic;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneAll)]public class IconParser
{
    /// <summary>
    /// Index initializers assign rather than add, so the second #happy entry replaces the first;
    /// the table holds eleven keys, with #happy tinted yellow.
    /// </summary>
    public Dictionary<string,string> ALL = new Dictionary<string, string>() {
        ["#unhappy"] = "<sprite name=\"happy\" color=\"#ff8888\">",
        ["#happy"] = "<sprite name=\"happy\" color=\"#88ff88\">",
        ["#check"] = "<sprite name=\"check\" color=\"#88ff88\">",
        ["#fail"] = "<sprite name=\"fail\" color=\"#ff8888\">",
        ["#lock"] = "<sprite name=\"lock\" color=\"#999999\">",
        ["#death"] = "<sprite name=\"death\" color=\"#999999\">",
        ["#stats"] = "<sprite name=\"stats\" color=\"#999999\">",
        ["#person"] = "<sprite name=\"person\" color=\"#999999\">",
        ["#wrench"] = "<sprite name=\"wrench\" color=\"#999999\">",
        ["#product"] = "<sprite name=\"box\" color=\"#ffff88\">",
        ["#ingredient"] = "<sprite name=\"boxopen\" color=\"#ffff88\">",
        ["#happy"] = "<sprite name=\"happy\" color=\"#ffff88\">"

    };

    public string Parse(string text)
    {
        if (text == null) return null;
        // Keys are replaced one after another in dictionary order; the inserted colour codes
        // (#ff8888, #88ff88, #999999, #ffff88) match no key, so a later key never rewrites earlier
        // output. Null returns null, and text without tags comes back unchanged.
        foreach (var kv in ALL)
        {
            text = text.Replace(kv.Key, kv.Value);
        }
        return text;
    }
}

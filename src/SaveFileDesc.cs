/*
 * The JSON descriptor stored beside each save; unset fields default to "?" and ToString shows the
 * name above the save time.
 */
using System;

[Serializable]
public class SaveFileDesc {
    public string timesaved;
    public string version="?";
    public string name="?";
    public string level="?";

    public override string ToString() {
        return $"{name}\n{timesaved}";
    }
}

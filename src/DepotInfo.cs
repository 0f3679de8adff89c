/*
 * Settings for depot buildings, where the Type string chooses which component is instantiated:
 * entry hopper, exit hopper or depot storage.
 */
using System;
using Zenject;

public class DepotInfo : PickerInfo
{
    public string Type;

    public override Type InstantiationType
    {
        get
        {
            if (Type == "Entry")
            {
                return typeof(EntryHopperCC);
            }
            else if (Type == "Exit")
            {
                return typeof(ExitHopperCC);
            }
            else if (Type == "Storage")
            {
                return typeof(DepotStorageCC);
            }
            else
            {
                // Any other value, null included, throws.
                throw new ArgumentException(string.Format("Illegal type {0}", Type));
            }
        }
    }
}

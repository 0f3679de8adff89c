/*
 * Item settings carried as a component entry: stacking, food and drink flags, and weight.
 */
using UnityEngine;

public class ItemInfo : ComponentInfo
{
    public string StackType;
    public bool IsFood;
    public bool IsDrink;
    public float Weight = 1f;
    public int StackCount = 1;
    public float StackHeight = 3.25f;
    public float StackDist = 2.5f;
}

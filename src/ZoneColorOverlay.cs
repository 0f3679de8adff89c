/*
 * Colours each tile for a claim-zone overlay from a small palette. Index 0 is fully transparent
 * and indices 1 to 5 are half-transparent hues.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

/// <summary>
/// A colors overlay that shows claim zones as seperate colors
/// </summary>
[Bind(Bind.From.PrefabInstance, Bind.As.Single, false, "ui/ZoneColorOverlay", null, Bind.SceneMain)]
public class ZoneColorOverlay : AbstractOverlay
{   
    private List<Color> ZoneColors = new List<Color>();

    [Inject]
    void Init()
    {
        ZoneColors.Add(new Color(0,0,0,0));
        for(int i = 0; i < 5; i++){
            // Hues step by 0.175 from 0.025: 0.025, 0.2, 0.375, 0.55, 0.725.
            float h = 0.025f + 0.175f * i;

            ZoneColors.Add(Util.FromHSVA(h, 0.75f, 1, 0.5f));
        }
    }

    private int ValFunction(Tile t)
    {
        if (t.faction != Faction.Player)
            return 0;
        return t.color+1;
    }

    public void Activate()
    {
        Activate(t => ZoneColors[ValFunction(t)]);
    }
}

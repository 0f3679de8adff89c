/*
 * Loads the localized tips once at injection and returns one at random after a localized header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

[Bind(Bind.From.New,Bind.As.Single,true)]
public class TipOfTheDayGenerator
{
    [Inject]
    Localization localization;

    List<string> AllTips;

    [Inject]
    void Init()
    {
        // Only keys TipOfTheDay.1 through TipOfTheDay.100 are probed, and those that return null
        // are filtered out.
        AllTips = Enumerable.Range(1, 100).Select(i => localization.SafeGet($"TipOfTheDay.{i}")).NotNull().ToList();
    }

    public string GetRandomTip()
    {
        return localization.Get("TipOfTheDay.Header") + " " + AllTips.RandomOrDefault();
    }

}

/*
 * Singleton registry of scenario collections keyed by name, filled from every asset the loader
 * yields. Lookups return one collection's ScenarioInfo.
 */
using UnityEngine;
using Zenject;
using System.Collections.Generic;
using System.Linq;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, -1)]
public class ScenarioRepo
{
    public Dictionary<string, ScenarioInfoCollection> Scenarios = new Dictionary<string, ScenarioInfoCollection>();

    [Inject]
    private ScenarioRepo(AssetLoader assetLoader)
    {
        assetLoader.LoadAll<ScenarioInfoCollection>(x=>Add(x));
    }

    public void Add(ScenarioInfoCollection mi)
    {
        Scenarios.Add(mi.name, mi);
    }

    public ScenarioInfo Get(string name)
    {
        ScenarioInfoCollection sic = Scenarios.Values.Single(s => s.name == name);
        ScenarioInfo si = sic.CI<ScenarioInfo>();
        return si;
    }

    public ScenarioInfo GetTutorial()
    {
        // The tutorial is the scenario numbered 1; Single throws if none or several have that
        // number.
        return Scenarios.Values.Select(s => s.CI<ScenarioInfo>()).Single(si => si.Number == 1);
    }
}

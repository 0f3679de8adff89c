/*
 * Uses the shared road collection as the set of neighbours, so a road's look depends only on
 * adjacent roads.
 */
using System.Collections.Generic;
using UniRx;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class FourWayLookProcessorRoad : FourWayLookProcessor<RoadCC>
{
	[Inject]
	private ReactiveCollection<RoadCC> roads;

	public FourWayLookProcessorRoad(){}

	public override IEnumerable<RoadCC> GetCollection()
	{
		return roads;
	}
}

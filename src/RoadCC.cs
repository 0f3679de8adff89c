/*
 * A road piece that picks its model again whenever the number of roads changes. Count changes are
 * sampled once per frame and delayed one frame before UpdateModel runs. One more update runs a
 * frame after Start. UpdateModel takes the variant and rotation from the four-way look processor,
 * applies that variant's last template, and sets the Y rotation.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

[Serializable]
public class RoadCC : BuildingCC<RoadInfo>
{
	[Inject]
	private ModelInfo modelInfo;
	[Inject]
	private ReactiveCollection<RoadCC> roads;
	[Inject]
	private FourWayLookProcessorRoad lookProcessor;
	[Inject]
	private Signal.InvalidateNavmesh navMeshUpdate;

	public RoadCC(){}

	void Start ()
	{
		roads.ObserveCountChanged().SampleFrame(1).DelayFrame(1).Subscribe(i => UpdateModel()).AddTo(this);

		Observable.TimerFrame(1).Subscribe(i => UpdateModel());
	}


	public void UpdateModel()
	{
		GetComponent<MeshRenderer>().enabled = true;
		FourWayLookProcessor<RoadCC>.Look look = lookProcessor.GetLook(this);
		// Look.var goes up to 5, so Prefabs needs six variant lists.
		VoxTemplate voxTemplate = modelInfo.Prefabs[look.var].Last();
		gameObject.transform.localRotation = Quaternion.Euler(0,look.rot,0);
		voxelModel.Apply(voxTemplate);
	}
}

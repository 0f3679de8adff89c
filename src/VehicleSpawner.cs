/*
 * Runs a railway crossing gate. It builds a pivot object at the gate position to hold the gate
 * model and watches the tiles around the tile in front of the crossing. Each frame it swings the
 * gate shut whenever any watched track has a train on it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Zenject;
using UniRx;
using System;

public class RailwayCrossingInfo : BuildingInfo {
	public string GateType;
	public Vector3 GatePosition;

	public override Type InstantiationType {
		get {
			return typeof(RailwayCrossingCC);
		}
	}
}

public class RailwayCrossingCC : BuildingCC <RailwayCrossingInfo>{
	[Inject] private ObjectFactory objectFactory;
	[Inject] private TileManager TileManager;

	const float Speed = 2;
	GameObject gate;
	float current;
	float target = 1;
	float speed = 0;
	List<Tile> observedTiles;

	void Start () {
		gate = new GameObject();
		gate.SetParent(gameObject.gameObject,true);
		gate.transform.localPosition = type.GatePosition;
		var go = objectFactory.Create(type.GateType,0,0,null,0,0,-1,null);
		go.SetParent(gate,false);
		go.GetComponent<MeshRenderer>().enabled = true;
		// Shifting the model back by the gate position puts the pivot at the hinge, so turning the
		// pivot swings the gate around it.
		go.transform.localPosition = -type.GatePosition;
		var pos = transform.position + transform.rotation * Vector3.forward;
		observedTiles = tileManager.TilesAroundSquare(Mathf.RoundToInt(pos.x),Mathf.RoundToInt(pos.z) ,3f).ToList();
	}

	private void Update () {

		// A target of 0 is closed and 1 is open; at Speed 2, a full 75-degree swing takes half a
		// second.
		target = ShouldClose()?0:1;

		if (current<target){

			current += Speed * Time.deltaTime;
			if (current>target)
				current = target;
			
			gate.transform.localRotation = Quaternion.Euler(0,0,-current * 75f);
		}
		else if (current>target){
			
			current -= Speed * Time.deltaTime;
			if (current<target)
				current = target;
			gate.transform.localRotation = Quaternion.Euler(0,0,-current * 75f);
		}
	}

	bool ShouldClose () {
		foreach (var tile in observedTiles) {
			var trackController = tile.stuffOnTile.Select(s=>s.GetComponent<TrackCC>()).NotNull().FirstOrDefault();
			if (trackController != null && trackController.trainOnTrack!=null) {
				return true;
			}
		}
		return false;
	}
}

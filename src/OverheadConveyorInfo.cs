/*
 * Configures an overhead conveyor building: whether it is a station and which cart prefab its
 * network gets.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

public class OverheadConveyorInfo : BuildingInfo
{
	public bool Station;
    public string CartPrefab;

    public override Type InstantiationType
	{
		get
		{
			return typeof(OverheadConveyorCC);
		}
    }
}

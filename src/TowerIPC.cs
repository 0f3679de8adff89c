/*
 * Panel for a selected tower. UpdateUI clears the panel and adds a follow button, or does nothing
 * if no tower was set.
 */
using Zenject;
using UnityEngine;

public class TowerIPC : AbstractIPC {

	public TowerCC selectedTower;

	public override void Initialize(object o) {
		selectedTower = (TowerCC) o;
	}
	
	public override void UpdateUI(){

		if(selectedTower == null) return;

		ExtGameObject.ClearChildren(gameObject);
		AddFollowButton(gameObject);
	}
	
}

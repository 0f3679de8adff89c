/*
 * Panel for a selected enemy spawner. With a spawner set, UpdateUI clears the panel's children and
 * adds a follow button; with none, it does nothing.
 */
using Zenject;
using UnityEngine;

public class SpawnerIPC : AbstractIPC {

	[Inject] private UIRepo uiRepo;
	public EnemySpawnerCC selectedSpawner;

	public override void Initialize(object o) {
		selectedSpawner = (EnemySpawnerCC) o;
	}

	public override void UpdateUI(){
		if(selectedSpawner == null) return;

		ExtGameObject.ClearChildren(gameObject);

		AddFollowButton(gameObject);

		selectedSpawner.gameObject.GetComponent<HitpointCC>();
	}
}

/*
 * Spawns particle prefabs as children of this object when particle signals fire, and clears those
 * children on a clear-world request. The color variant tints the renderer material with pixel (0,
 * 0) of the type's texture. The GameObject variant only spawns for visible objects and only tints
 * objects registered in MetaRepository.Dict.
 */
using UniRx;
using UnityEngine;
using Zenject;

[Bind(Bind.From.NewComponentOnNewGameObject, Bind.As.Single, false)]
public class ParticleSpawner : MonoBehaviour {


	[Inject] Signal.ParticleEvent particleEvent;
	[Inject] Signal.ParticleColorEvent particleColorEvent;
	[Inject] Signal.ClearWorldRequest clearWorld;

	void Start() {
		particleColorEvent.AsObservable.Subscribe(x => { Spawn(x.Item1, x.Item2, x.Item3); }).AddTo(this);
		particleEvent.AsObservable.Subscribe(x => { Spawn(x.Item1, x.Item2); }).AddTo(this);
		clearWorld.AsObservable.Subscribe(_ => gameObject.ClearChildren()).AddTo(this);
        
    }

	void Spawn(string name, Vector3 position, ObjectType colortype) {
		var p = CreateParticleSystem(name, position);
		// Any null link in this chain gives null, which keeps the prefab's own material color.
		var color = colortype?.modelInfo?.PrefabFull?.texture?.GetPixel(0, 0);
		if (color != null) {
			p.GetComponent<ParticleSystemRenderer>().material.color = color.Value;
		}
	}
	void Spawn(string name, GameObject go) {
		if (go != null && go.transform.IsVisible()) {
			// Particles start 0.25 units above the object's position.
			var position = go.transform.position + Vector3.up * 0.25f;
			var p=CreateParticleSystem(name, position);
			// Only objects registered in MetaRepository.Dict are tinted; the others keep the
			// prefab's color.
			if (go != null && MetaRepository.Dict.ContainsKey(go)) {
				var color = go.GetObjectType().modelInfo?.PrefabFull?.texture?.GetPixel(0, 0);
				if (color != null) {
					p.GetComponent<ParticleSystemRenderer>().material.color = color.Value;
				}
			}
		}
	}
	ParticleSystem CreateParticleSystem(string name,Vector3 position) {	
		// The resource path repeats the name, so "spark" loads particles/spark/spark. The
		// ParticleSystem may sit on a child of the prefab.
		var particle = Resources.Load<GameObject>("particles/" + name + "/" + name);
		var comp= Instantiate(particle, position, Quaternion.identity, this.transform).GetComponentInChildren<ParticleSystem>();
		return comp;
	}
}

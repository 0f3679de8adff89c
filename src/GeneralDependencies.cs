/*
 * Registers general container bindings for a scene mask, in a fixed order. It binds signals first,
 * then Bind-attributed types matching the mask, and memory pools for actions and metadata. It then
 * adds a reactive collection for each concrete world-object controller type, values derived from
 * object types, and a few special cases.
 */
using System;
using UniRx;
using UnityEngine;
using Zenject;

[Serializable]
public class GeneralDependencies : MonoBehaviour {
	public static void GeneralBindings(DiContainer Container, short scenemask) {
		Signal.SignalInitializer.Initialize(Container);
		CodeReflectionBinder.BindAssembly(typeof(GeneralDependencies).Assembly, Container, scenemask);
		PoolBindings(Container);
		ListBindings(Container);
		ObjectTypeDependencies.Bind(Container);
		BindSpecial(Container);
	}

	/// <summary>
	/// Each action type gets a pooled binding keyed by its nested Pool class.
	/// </summary>
	private static void PoolBindings(DiContainer Container) {
		Container.BindMemoryPool<Actions.Wander, Actions.Wander.Pool>();
		Container.BindMemoryPool<Actions.Goto, Actions.Goto.Pool>();
		Container.BindMemoryPool<Actions.Drop, Actions.Drop.Pool>();
		Container.BindMemoryPool<Actions.Pickup, Actions.Pickup.Pool>();
		Container.BindMemoryPool<Actions.Idle, Actions.Idle.Pool>();
		Container.BindMemoryPool<Actions.Mine, Actions.Mine.Pool>();
		Container.BindMemoryPool<Actions.Plant, Actions.Plant.Pool>();
		Container.BindMemoryPool<Actions.Till, Actions.Till.Pool>();
		Container.BindMemoryPool<Actions.Construct, Actions.Construct.Pool>();
		Container.BindMemoryPool<Actions.Deconstruct, Actions.Deconstruct.Pool>();
		Container.BindMemoryPool<Actions.Produce, Actions.Produce.Pool>();
		Container.BindMemoryPool<Actions.Drink, Actions.Drink.Pool>();
		Container.BindMemoryPool<Actions.Eat, Actions.Eat.Pool>();
		Container.BindMemoryPool<Actions.Equip, Actions.Equip.Pool>();
		Container.BindMemoryPool<Actions.Unequip, Actions.Unequip.Pool>();
		Container.BindMemoryPool<Actions.Sleep, Actions.Sleep.Pool>();
		Container.BindMemoryPool<Actions.Socialize, Actions.Socialize.Pool>();
		Container.BindMemoryPool<Actions.MoveIntoHouse, Actions.MoveIntoHouse.Pool>();
		Container.BindMemoryPool<Actions.Load, Actions.Load.Pool>();
		Container.BindMemoryPool<Actions.Unload, Actions.Unload.Pool>();
		Container.BindMemoryPool<Actions.Attack, Actions.Attack.Pool>();
		Container.BindMemoryPool<Actions.FollowGoto, Actions.FollowGoto.Pool>();
		Container.BindMemoryPool<Actions.Scout, Actions.Scout.Pool>();
		Container.BindMemoryPool<Actions.Task, Actions.Task.Pool>();
		Container.BindMemoryPool<MetaInfo, MetaInfo.Pool>();

		// Prefab based memory pool
		var arrowPrefab = Resources.Load<GameObject>("ui/ArrowRenderer");
		// The arrow prefab is loaded once, at binding time, and captured by the factory lambda.
		// Each pooled item is therefore a new instance of that prefab.
		Container.BindMemoryPool<GameObject, ArrowManager.ArrowPool>()
						.FromMethod(_ => GameObject.Instantiate(arrowPrefab));
	}

	private static void BindSpecial(DiContainer Container) {
        // Non-single dependency injection or special bindings
		Container.Bind<LocalNavMeshBuilder>()
						.FromNewComponentOnNewGameObject().AsSingle();
	}

	public static void BindCollection<T>(DiContainer Container) {
		// The collection is not created here. It is resolved from DynamicObjectRepo's GetList<T>,
		// and AsSingle keeps one result per container.
		Container.Bind<ReactiveCollection<T>>().FromResolveGetter<DynamicObjectRepo>(dor => dor.GetList<T>()).AsSingle();
	}

	private static void ListBindings(DiContainer Container) {
		foreach (Type type in typeof(GeneralDependencies).Assembly.GetTypes()) {
			// Open generic controllers are skipped because they cannot be type arguments.
			// BindCollection is invoked by reflection because each type is only known at runtime.
			if (type.IsSubclassOf(typeof(MetaWorldObjectController)) && !type.IsGenericType) {
				var method = typeof(GeneralDependencies).GetMethod("BindCollection");
				var generic = method.MakeGenericMethod(type);
				generic.Invoke(null, new object[] { Container });
			}
		}
	}
}

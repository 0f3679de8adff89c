/*
 * Builds tasks that serve an actor's needs: drinking, eating, changing equipment, finding a house,
 * sleeping and socializing. Most methods return a pooled Task of a Goto followed by the matching
 * action, or null when nothing suitable exists. A foreach that returns on its first element serves
 * as "take the first match".
 */
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

using Actions;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class BehavioursNeeds
{
	[Inject] private TileManager tileManager;
	[Inject] private TagRepo tagRepo;
	[Inject] private DiContainer diContainer;
	[Inject] private ReactiveCollection<SocialBuildingCC> socialBuildings;
	[Inject] private ReactiveCollection<ToolCC> tools;
	[Inject] private ReactiveCollection<HouseCC> houseCollection;
	[Inject] private Goto.Pool gotoPool;
	[Inject] private Eat.Pool eatPool;
	[Inject] private Drink.Pool drinkPool;
	[Inject] private Equip.Pool equipPool;
	[Inject] private Unequip.Pool unequipPool;
	[Inject] private Sleep.Pool sleepPool;
	[Inject] private MoveIntoHouse.Pool moveinPool;
	[Inject] private Socialize.Pool socializePool;
	[Inject] private Task.Pool taskPool;

	public Task Drink(ActorCC actor)
	{
		// This takes the nearest available, accessible drink within range 15 of the actor. Eat
		// follows the same pattern for food.
		foreach (GameObject item in tagRepo.Drink.AvailableElements().InRangeOf(actor, 15).Where(actor.CanAccess)
			.OrderByDistanceTo(actor))
		{
			return taskPool.Spawn().Init(new AbstractAction[2]
			{
				gotoPool.Spawn().Init(item),
				drinkPool.Spawn().Init(item)
			});
		}
		return null;
	}

	public Task Eat(ActorCC actor)
	{
		foreach (GameObject item in tagRepo.Food.AvailableElements().InRangeOf(actor, 15).Where(actor.CanAccess)
			.OrderByDistanceTo(actor))
		{
			return taskPool.Spawn().Init(new AbstractAction[2]
			{
				gotoPool.Spawn().Init(item),
				eatPool.Spawn().Init(item)
			});
		}
		return null;
	}

	public Task Equip(ActorCC actor)
	{
		// The first wanted tool in collection order is chosen, not the nearest one.
		foreach (ToolCC item in from t in tools.NotNull().AvailableElements().NotNull()
			where actor.WantsToEquip(t)
			select t)
		{
			return taskPool.Spawn().Init(new AbstractAction[2]
			{
				gotoPool.Spawn().Init(item.gameObject, false),
				equipPool.Spawn().Init(item)
			});
		}
		return null;
	}

	public Task Unequip(ActorCC actor)
	{
		// Unequipping happens only when the equipped item's task type differs from the one the
		// work system asks for. With nothing equipped, this returns null.
		if (actor.workSystem.equippedToolOrWeapon != null && actor.workSystem.equippedToolOrWeapon.type.TaskType != actor.workSystem.ToolTaskType())
		{
			return taskPool.Spawn().Init(unequipPool.Spawn());
		}
		return null;
	}

	private bool BehaviourEnabled(Behaviour c)
	{
		return c.enabled;
	}

	public Task MoveIntoHouse(ActorCC actor)
	{
		if (actor.house == null)
		{
			// Only actors without a house look for one. The first enabled, accessible and free
			// house they may live in is chosen.
			foreach (HouseCC house in from h in houseCollection.AvailableElements().Where(BehaviourEnabled).Where(actor.CanAccess)
				where actor.CanLiveIn(h)
				where HouseCC.Free(h)
				select h)
			{
				return taskPool.Spawn().Init(new AbstractAction[2]
				{
					gotoPool.Spawn().Init(tileManager.Get(house)),
					moveinPool.Spawn().Init(house)
				});
			}
		}
		return null;
	}

	public Task Sleep(ActorCC actor)
	{
		// Any positive preventsleep value blocks sleeping.
		if (actor.needCollection.preventsleep > 0f)
		{
			return null;
		}
		// An actor with a house sleeps on its house's tile. Otherwise it uses the nearest free,
		// solid, unreserved tile within 30.
		Tile tile = ((!(actor.house != null)) ? tileManager.NearestFreeSolidUnreservedTile(actor.gameObject, 30) : tileManager.Get(actor.house));
		if (tile != null)
		{
			return taskPool.Spawn().Init(new AbstractAction[2]
			{
				gotoPool.Spawn().Init(tile),
				sleepPool.Spawn().Init(tile)
			});
		}
		return null;
	}

	public Task Socialize(ActorCC actor)
	{
		// The first enabled, accessible building with an available seat is chosen. The actor walks
		// to that seat's interaction spot and turns to its rotation.
		foreach (SocialBuildingCC building in socialBuildings.NotNull().Where((SocialBuildingCC w) => w.enabled).Where(actor.CanAccess))
		{
			foreach (BuildingCC<SocialBuildingInfo>.Seat seat in building.Seats.AvailableElements())
			{
				return taskPool.Spawn().Init(new AbstractAction[2]
				{
					gotoPool.Spawn().Init(building.GetInteractionSpotGlobal(seat), building.GetInteractionRotationGlobal(seat)),
					socializePool.Spawn().Init(building, seat)
				});
			}
		}
		return null;
	}
}

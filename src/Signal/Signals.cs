/*
 * Defines the game's signal types. In each Signal<TSelf, ...>, the type parameters after the first
 * are the argument types Fire takes, so SoundEvent is fired with a string and a GameObject, as the
 * actions do. Most types derive from the parameterless DynamicSignal and carry no data; receivers
 * learn only that something happened.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Signal
{
	
	/// <summary>
	/// Carries one string when fired.
	/// </summary>
	public class LoadingPhaseChanged : Signal<LoadingPhaseChanged, string> {}
	
	public class EventHappened : Signal<EventHappened, MessageInfo> {}
	public class TutorialMessage : Signal<EventHappened, MessageInfo> {}
	
	/// <summary>
	/// Parameterless base: subclasses inherit Signal&lt;DynamicSignal&gt;, so each one's Fire takes
	/// no arguments while its binding is still declared under its own type.
	/// </summary>
	public class DynamicSignal : Signal<DynamicSignal> {}
	public class ActorDied : DynamicSignal {}

	/// <summary>
	/// ParticleEvent names an effect and the GameObject it plays on; ParticleColorEvent instead
	/// takes a Vector3 position and an ObjectType.
	/// </summary>
	public class ParticleEvent : Signal<ParticleEvent, string, GameObject> {}
	public class ParticleColorEvent : Signal<ParticleColorEvent, string, Vector3, ObjectType> {}
	public class ZoneRemoved : Signal<ZoneRemoved, ZoneCC> {}
	
	/// <summary>
	/// Both sound signals take a name and the GameObject the sound belongs to, as in
	/// soundEvent.Fire("Construct", actor.gameObject).
	/// </summary>
	public class SoundEvent : Signal<SoundEvent, string, GameObject> {}
	public class AmbienceEvent : Signal<AmbienceEvent, string, GameObject> {}
	
	public class InputBroadcast : Signal<InputBroadcast, string> {}

	public class ClaimColorChangedWithSource : Signal<ClaimColorChangedWithSource, ClaimCC> {}

	public class UIActionChanged : DynamicSignal {}
	/// <summary>
	/// Carries the selected GameObject, tiles and actors as three separate arguments.
	/// </summary>
	public class SelectionChanged : Signal<SelectionChanged, GameObject, IEnumerable<Tile>, IEnumerable<ActorCC>> {}
	
	public class ClaimColorChanged : DynamicSignal {}
	public class BordersChanged : Signal<BordersChanged, ClaimCC>{}
	public class ShipCargoChanged : DynamicSignal {}
	public class TaskPriorityChanged : DynamicSignal {}
	public class WorkshopPriorityChanged : DynamicSignal {}
	public class ToolChanged : DynamicSignal {}

	public class FarmCropChanged : DynamicSignal {}
	public class TamingStateChanged : DynamicSignal {}
	public class WorkshopRecipieChanged : DynamicSignal {}
	public class AcceptedGoodsChanged : DynamicSignal {}
	public class TrainStatusChanged : DynamicSignal {}
	public class TrackLayerStateChanged : DynamicSignal {}
	public class IconGeneratorFinished : DynamicSignal {}
	public class BuildableOptionsChanged : DynamicSignal {}
	public class SkirmishSettingsChanged : DynamicSignal {}
	public class GameSettingsChanged : DynamicSignal {}
	
	public class HouseInhabitantsChanged : DynamicSignal {}
	public class TrainFactoryStateChanged : DynamicSignal {}
	public class StockpileInventoryChanged : DynamicSignal {}
	/// <summary>
	/// Fired by IntervalTimer at 0.5, 1 and 2 second intervals.
	/// </summary>
	public class EveryHalfSecond : DynamicSignal{}
	public class EverySecond : DynamicSignal{}
	public class EverySecondSecond : DynamicSignal{}
	/// <summary>
	/// Carries a bool, unlike the parameterless signals around it.
	/// </summary>
	public class ToggleUIVisibility : Signal<ToggleUIVisibility, bool> {}
	public class EnemyWaveStateChange : DynamicSignal{}
	public class WorkshopStateChanged : DynamicSignal {}
	
	public class InventoryTrackerTypeAdded : DynamicSignal {}
	public class InventoryTrackerUpdate : DynamicSignal {}
	public class InventoryTypeSelectionChanged : DynamicSignal {}
	public class ClearWorldRequest : DynamicSignal {}
	public class ArrowUpdateRequest : DynamicSignal {}
	public class SettlerColorAssignmentChanged : DynamicSignal {}
	public class InfoPanelNewSelection : DynamicSignal {}
	public class WorkshopOutputLinkChanged : DynamicSignal {}
	public class FarmOutputLinkChanged : DynamicSignal {}
	public class ForceVisibilityUpdate : DynamicSignal {}

	public class ItemLoadedOntoShip : DynamicSignal{}
	public class ItemUnLoadedFromShip : DynamicSignal{}
	public class RallyStateChange : DynamicSignal {}
	public class GameSpeedChanged : DynamicSignal {}
	public class BuildingCategoryChanged : DynamicSignal {}
	public class CraneNetworkNodeChanged : DynamicSignal {}
	public class InvalidateNavmesh : DynamicSignal {}
	public class ZoneTilesChanged : DynamicSignal {}
	public class SelectedFileChanged : DynamicSignal {}
	
}

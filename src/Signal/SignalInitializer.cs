/*
 * Declares the game's Zenject signals on a container. DeclareSignal creates the binding for each
 * signal type. An injected signal field, such as SoundEvent in the actions, therefore resolves
 * only once its type is declared here. A new signal class needs its own line.
 */
using Zenject;

namespace Signal
{
	
	public class SignalInitializer 
	{
		public static void Initialize(DiContainer Container)
		{
			Container.DeclareSignal<SelectedFileChanged>();
			Container.DeclareSignal<ZoneTilesChanged>();
			Container.DeclareSignal<InvalidateNavmesh>();
			Container.DeclareSignal<ToggleUIVisibility>();
			Container.DeclareSignal<ItemUnLoadedFromShip>();
			Container.DeclareSignal<CraneNetworkNodeChanged>();
			Container.DeclareSignal<BuildingCategoryChanged>();
			Container.DeclareSignal<ItemLoadedOntoShip>();
			Container.DeclareSignal<WorkshopOutputLinkChanged>();
			Container.DeclareSignal<FarmOutputLinkChanged>();
			Container.DeclareSignal<RallyStateChange>();
			Container.DeclareSignal<GameSpeedChanged>();
			Container.DeclareSignal<ZoneRemoved>();
			Container.DeclareSignal<InfoPanelNewSelection>();
			Container.DeclareSignal<BordersChanged>();
			Container.DeclareSignal<ClaimColorChanged>();
			Container.DeclareSignal<SettlerColorAssignmentChanged>();
			Container.DeclareSignal<ClaimColorChangedWithSource>();
			Container.DeclareSignal<AcceptedGoodsChanged>();
			Container.DeclareSignal<BuildableOptionsChanged>();
			Container.DeclareSignal<ClearWorldRequest>();
			Container.DeclareSignal<EnemyWaveStateChange>();
			Container.DeclareSignal<EventHappened>();
			Container.DeclareSignal<ForceVisibilityUpdate>();
			// These three timer signals are fired by IntervalTimer with no arguments, since they
			// derive from DynamicSignal.
			Container.DeclareSignal<EveryHalfSecond>();
			Container.DeclareSignal<EverySecond>();
			Container.DeclareSignal<EverySecondSecond>();
			Container.DeclareSignal<FarmCropChanged>();
			Container.DeclareSignal<GameSettingsChanged>();
			Container.DeclareSignal<HouseInhabitantsChanged>();
			Container.DeclareSignal<IconGeneratorFinished>();
			Container.DeclareSignal<InputBroadcast>();
			Container.DeclareSignal<InventoryTrackerTypeAdded>();
			Container.DeclareSignal<InventoryTrackerUpdate>();
			Container.DeclareSignal<InventoryTypeSelectionChanged>();
			Container.DeclareSignal<LoadingPhaseChanged>();
			Container.DeclareSignal<ParticleColorEvent>();
			// ParticleEvent and SoundEvent are the signals the actions fire, each with a name and
			// a GameObject.
			Container.DeclareSignal<ParticleEvent>();
			Container.DeclareSignal<TutorialMessage>();
			Container.DeclareSignal<SelectionChanged>();
			Container.DeclareSignal<ShipCargoChanged>();
			Container.DeclareSignal<SkirmishSettingsChanged>();
			Container.DeclareSignal<SoundEvent>();
			Container.DeclareSignal<AmbienceEvent>();
			Container.DeclareSignal<StockpileInventoryChanged>();
			Container.DeclareSignal<TamingStateChanged>();
			Container.DeclareSignal<TaskPriorityChanged>();
			Container.DeclareSignal<ToolChanged>();
			Container.DeclareSignal<TrackLayerStateChanged>();
			Container.DeclareSignal<TrainFactoryStateChanged>();
			Container.DeclareSignal<TrainStatusChanged>();
			Container.DeclareSignal<WorkshopPriorityChanged>();
			Container.DeclareSignal<WorkshopRecipieChanged>();
			Container.DeclareSignal<WorkshopStateChanged>();
			// ActorDied, ArrowUpdateRequest and UIActionChanged take no parameters, yet each is
			// still declared under its own type.
			Container.DeclareSignal<ActorDied>();
			Container.DeclareSignal<ArrowUpdateRequest>();
			Container.DeclareSignal<UIActionChanged>();
		}
	}
}

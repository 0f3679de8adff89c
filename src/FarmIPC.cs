/*
 * Panel for a selected farm or grove (any IPlantTypeContainer) that shows its name and status and
 * offers five plant slots. Initialize stores the container and fires farmCropChanged so bound
 * texts refresh. For a FarmZoneCC it also creates an empty GameObject at the zone centre as the
 * follow target. The plant list is rebuilt from objectTypeRepo on every query, with crops for
 * farms and trees for groves. Slot n maps to the nth entry.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;
using Zenject;

public class FarmIPC : AbstractIPC
	{
	public IPlantTypeContainer farm;

	[Inject] ObjectTypeRepo objectTypeRepo;
	[Inject] Localization localization;
	[Inject] TaskGroupRepo taskGroupRepo;
	[Inject] UIRepo uiRepo;

	[Inject] protected Signal.FarmCropChanged farmCropChanged;
	[Inject] Signal.IconGeneratorFinished iconGeneratorFinished;
	[Inject] Signal.EverySecond everySecond;
	[Inject] Signal.SelectionChanged selectionChanged;


	public override void Initialize(object o)
		{
		farm = (IPlantTypeContainer)o;
		farmCropChanged.Fire();

		// Only a FarmZoneCC gets a new follow target; for other containers objectToFollow keeps
		// its previous value.
		var haveZone = farm as FarmZoneCC;
		if (haveZone != null)
			{
			// A fresh empty object on each call, placed at the zone centre, used only as a camera
			// anchor.
			objectToFollow = new GameObject();
			objectToFollow.transform.position = haveZone.GetCenter(false);
			}
		}

	bool IsGrove() { return farm is GroveZoneCC; }
	public virtual string FarmTypeName() { return IsGrove() ? "Grove" : "Farm"; }

	/// <summary>
	/// Crops when the container is not a grove, trees when it is. A type with no PlantInfo matches
	/// neither, because the null-conditional comparison with true is false.
	/// </summary>
	public virtual IEnumerable<ObjectType> PossiblePlants()
		{
		return  from ot in objectTypeRepo.All		
				where ((!IsGrove() && ot.CI<PlantInfo>()?.IsCrop == true)
						||
						(IsGrove() && ot.CI<PlantInfo>()?.IsTree == true))
				select ot;
		}

	/// <summary>
	/// Hides the status button's background and colours slots past the end of the plant list.
	/// </summary>
	static Color Transparent = new Color(0, 0, 0, 0);

	string FarmName()
		{
		if (farm == null)
			{
			return string.Empty;
			}
		else if (farm.GetPlantType() != null)
			{
			return farm.GetPlantType().localizedName + " " + FarmTypeName();
			}
		else
			{
			return FarmTypeName();
			}
		}

	Color FarmStatusColor()
		{

		if (farm == null)
			{
			return uiRepo.colorImpossible;
			}
		if (farm.Warning())
			{
			return uiRepo.ColorWarning;
			}
		return uiRepo.ColorNormal;

		}

	public override void UpdateUI()
		{
		uiRepo.Title(gameObject).UIText(farmCropChanged, FarmName);
		AddFollowButton(gameObject);

		uiRepo.ButtonLabelIcon(gameObject)
					.UIText(everySecond, () => localization.Get(FarmStatus())).UITooltip(() => new TooltipInfo(FarmStatus()))
					.UIColorText(everySecond, FarmStatusColor)
					.UIColorImage(everySecond, () => Transparent );

		uiRepo.HR(gameObject);

		CreateUIAssignPlant();
		}

	string FarmStatus()
		{
		// With no farm, or when FarmStatus returns null, the idle key is used. The result is a
		// localization key, and the UpdateUI binding translates it.
		return farm?.FarmStatus() ?? "Farm.Status.Idle";
		}

	protected virtual bool IsPlantType(ObjectType t)
		{
		return farm?.GetPlantType() == t;
		}

	/// <summary>
	/// Clicking the plant already assigned clears it. An index past the list does nothing; for
	/// example, slot 4 when only three plants exist.
	/// </summary>
	protected virtual void SetPlantType(int n)
		{
		if (farm != null)
			{
			if (n < PossiblePlants().Count())
				{
				ObjectType ot = PossiblePlants().ElementAt(n);

				if (farm.GetPlantType() == ot)
					{
					farm.SetPlantType(null);
					}
				else
					{
					farm.SetPlantType(ot);
					}
				}
			}
		}

	Texture2D GetRecipieTexture(int n)
		{
		if (farm == null)
			{
			return null;
			}

		if (n < PossiblePlants().Count())
			{
			ObjectType ot = PossiblePlants().ElementAt(n);
			return ot.modelInfo.icon;
			}
		return null;
		}

	string GetRecipieName(int n)
		{
		if (farm == null)
			{
			return null;
			}

		if (n < PossiblePlants().Count())
			{
			ObjectType ot = PossiblePlants().ElementAt(n);
			return ot.localizedName;
			}
		return null;
		}

	TooltipInfo GetTooltip(int n)
		{
		if (farm == null)
			{
			return null;
			}

		if (n < PossiblePlants().Count())
			{
			ObjectType ot = PossiblePlants().ElementAt(n);
			return new TooltipInfo(ot);
			}
		return null;
		}

	/// <summary>
	/// The assigned plant is drawn in the selected colour and the others in the normal colour.
	/// </summary>
	Color GetColor(int n)
		{
		if (farm == null)
			{
			return Color.black;
			}

		if (n < PossiblePlants().Count())
			{
			ObjectType ct = PossiblePlants().ElementAt(n);
			return IsPlantType(ct) ? uiRepo.ColorSelected : uiRepo.ColorNormal;
			}
		// Slots past the list become invisible, while a missing farm gives black.
		return Transparent;
		}

	void CreateUIAssignPlant()
		{
		uiRepo.Label(gameObject).UIText(localization.Get("UI.SelectPlantType") + ":");

		GameObject container = uiRepo.VerticalContainer(gameObject, 5);

		for (int i = 0; i < 5; i++)
			{
			int _i = i;

			// Icons refresh both when icons finish generating and when the crop changes; text and
			// colours refresh only when the crop changes.
			uiRepo.ButtonLabelIcon( container)
				.UIIcon(iconGeneratorFinished, () => GetRecipieTexture(_i))
				.UIIcon(farmCropChanged, () => GetRecipieTexture(_i))
				.UIText(farmCropChanged, () => GetRecipieName(_i) )
				.UITooltip(() => GetTooltip(_i))
				.UIColorImage(farmCropChanged, () => GetColor(_i))
				.UIColorText(farmCropChanged, () => GetColor(_i))
				.UIAction(()=>SetPlantType(_i));
			}

		uiRepo.HR(gameObject);

		}
	}

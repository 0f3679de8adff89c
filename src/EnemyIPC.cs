/*
 * Panel for a selected ActorCC that shows its name, faction and type, description and damage. Each
 * text provider is evaluated again when infoPanelNewSelection fires. Instead of throwing on a
 * missing link, it returns a run of question marks.
 */
using UnityEngine;
using Zenject;

public class EnemyIPC : AbstractIPC
	{
	public ActorCC selectedActor;

	[Inject] ObjectTypeRepo objectTypeRepo;
	[Inject] UIRepo uiRepo;
	[Inject] Localization localization;
	[Inject] TaskGroupRepo taskGroupRepo;
	[Inject] Signal.InfoPanelNewSelection infoPanelNewSelection;

	public override void Initialize(object o)
		{
		selectedActor = (ActorCC)o;
		}

	string Title()
		{
		if (selectedActor == null)
			{
			return "?";
			}
		else if (selectedActor.Meta() == null)
			{
			return "??";
			}
		else
			{
			return selectedActor.Meta().givenname;
			}
		}

	/// <summary>
	/// The count of question marks shows the first missing piece: one means no actor, two no
	/// faction, three no Meta, four no type.
	/// </summary>
	string Type()
		{
		if (selectedActor == null)
			{
			return "?";
			}
		else if (selectedActor.faction == null)
			{
			return "??";
			}
		else if (selectedActor.Meta() == null)
			{
			return "???";
			}
		else if (selectedActor.Meta().type == null)
			{
			return "????";
			}
		else
			{
			return selectedActor.faction.LocalizedName + " " + selectedActor.Meta().type.localizedName;
			}
		}

	string Desc()
		{
		if (selectedActor == null)
			{
			return "?";
			}
		else if (selectedActor.Meta() == null)
			{
			return "??";
			}
		else if (selectedActor.Meta().type == null)
			{
			return "???";
			}
		else				
			{	
			return selectedActor.Meta().type.localizedDesc ?? string.Empty;
			}
		}

	string MoreInfo()
		{
		if (selectedActor != null)
			{
			// The unarmed melee attack plus the actor's Combat task-group level, rounded; for
			// example, 2.4 plus 3 gives 5.
			int damage = Mathf.RoundToInt(selectedActor.type.UnarmedMeleeAttack + selectedActor.workSystem.GetTaskGroupLevel(taskGroupRepo.Get("Combat")));
			return "Damage: " + damage ;
			}
		else
			{
			return string.Empty;
			}
		}

	public override void UpdateUI()
		{
		uiRepo.Title(gameObject).UIText(infoPanelNewSelection, Title);
		AddFollowButton(gameObject);

		uiRepo.Label(gameObject).UIText(infoPanelNewSelection, Type	); 
		uiRepo.Label(gameObject).UIText(infoPanelNewSelection, Desc).UIOverrideHeight(60);
		uiRepo.Label(gameObject).UIText(infoPanelNewSelection, MoreInfo).UIOverrideHeight(60);
		}
	}

/*
 * Reports combat when the actor's current task holds an Attack action. Any null link in the chain
 * gives false.
 */
using System.Linq;

public static class ActorF {
	public static bool IsInCombat(ActorCC actor)
	{
		return actor.workSystem?.task?.actions?.NotNull().Any(action => action is Actions.Attack) ?? false;
	}
}

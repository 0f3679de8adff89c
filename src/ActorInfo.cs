/*
 * Per-type actor settings, instantiated as ActorCC. Colonist is the negation of Animal.
 * randomLootAmount sets how many random items Kill drops.
 */
using System;

public class ActorInfo : ComponentInfo {
	public string[] Names;
	public int VisionRange = 10;
	public int UnarmedMeleeAttack = 5;
	public float Speed = 1f;
	public bool Animal = true;
	public bool GainsExperience = true;
	public bool Colonist => !Animal;
	public float WaitAfterMovement = 0f;
	public string[] TaskGroups = new string[0];
	public float HerdingBehavior = 0.3f;
    public int randomLootAmount = 0;
	public int RandomLootTier = 0;

	public ActorInfo() : base() {
	}
	public override Type InstantiationType {
		get { return typeof(ActorCC); }
	}
}

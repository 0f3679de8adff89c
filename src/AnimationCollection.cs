/*
 * Holds named step animations as assets. Get returns the first animation with a matching name, or
 * logs an error and returns null, and GetFrame cycles through its step list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

[CreateAssetMenu(menuName = "Collections/Animations")]
[Bind(Bind.From.PrefabInstance, Bind.As.Single, true, "animation/AnimationCollection")]
public class AnimationCollection : ScriptableObject
{

  public List<StepAnimation> animations;

  public StepAnimation Get(string n)
  {
    var anim = animations.Where(x => x.name == n).FirstOrDefault();
    if (anim == null) { Debug.LogError("Animation " + n + " not found"); }
    return anim;
  }
}

[CreateAssetMenu]
public class StepAnimation : ScriptableObject
{

  public bool syncToBeat;
  public List<int> steps;

  public int GetFrame(int i)
  {
    // The index wraps, so with 4 steps i = 6 reads steps[2]; an empty list throws.
    return steps[i % steps.Count];
  }

}

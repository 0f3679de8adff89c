/*
 * Produces without workers. A coroutine started in Start checks every half second for the first
 * recipe whose ingredients can be fetched from the input tiles. When one is found it reserves the
 * workshop, plays effects, closes the boxes and waits the build time. It then produces into the
 * first output tile and reopens the boxes.
 */
using UnityEngine;
using Zenject;
using System.Collections;
using System.Collections.Generic;

public class AutomaticWorkshopCC : AbstractWorkshopCC
{
	private const float BoxOpenCloseDelay = 0.15f;

	[System.NonSerialized] public Recipe job;

	[Inject] private RecipieUtil recipieUtil;

	/// <summary>
	/// Requires at least one output tile.
	/// </summary>
	private Tile outputPlace => OutputTiles[0];

	public override void Start()
	{
		base.Start();
		StartCoroutine(ProductionExecutor());
	}

	private IEnumerator ProductionExecutor()
	{
		var animationController = GetComponent<AnimationController>();
		while (true)
		{
			List<GameObject> inputs = null;
			job = null;

			if (FindJob(out inputs))
			{
				this.Reserve(this);

				effects.StartProductionEffects();
				StartCoroutine(CloseBoxes());

				// A build time of 6 with 3 animation frames waits 2 seconds per frame; without an
				// AnimationController it is one 6-second wait.
				var frames = animationController?.FrameCount ?? 1;
				for (int i = 0; i < frames; i++)
				{
					if (frames > 1)
						animationController.SetFrame(i);

					yield return new WaitForSeconds(job.buildtime / frames);
				}

				// With no actor, the output is not picked up, and the returned transport task is
				// not used here.
				ExecuteProduction(null, job, inputs, outputPlace);
				effects.StopProductionEffects();

				this.Free(this);
				StartCoroutine(OpenBoxes());
			}

			yield return Util.HalfSecond;
		}
	}

	private IEnumerator CloseBoxes()
	{
		// Closing steps frames 1 to 4 and opening steps 4 back to 0, each step waiting 0.15
		// seconds.
		for (int i = 1; i < 5; i++)
		{
			foreach (var item in inputBoxes)
				item.GetComponent<AnimationController>().SetFrame(i);
			foreach (var item in outputBoxes)
				item.GetComponent<AnimationController>().SetFrame(i);
			yield return new WaitForSeconds(BoxOpenCloseDelay);
		}
	}

	private IEnumerator OpenBoxes()
	{
		for (int i = 4; i >= 0; i--)
		{
			foreach (var item in inputBoxes)
				item.GetComponent<AnimationController>().SetFrame(i);
			foreach (var item in outputBoxes)
				item.GetComponent<AnimationController>().SetFrame(i);
			yield return new WaitForSeconds(BoxOpenCloseDelay);
		}
	}

	private bool FindJob(out List<GameObject> inputs)
	{
		inputs = null;
		// Recipes are tried in the type's output order, and the first with fetchable ingredients
		// wins.
		foreach (var j in type.recipies)
		{
			inputs = recipieUtil.FetchIngredients(j.inputs, InputTiles);

			if (inputs != null)
			{
				job = j;
				return true;
			}
		}

		return false;
	}
}

/*
 * Grows a plant in equal steps from its saved growth fraction to fully grown, showing progress as
 * the model's build progress. The step count is one less than the model's build frames, with a
 * minimum of one. Each step waits GrowTime divided by that count. Grow can also advance several
 * steps at once, and reaching full growth stops the coroutine and shows the finished model.
 */
using System;
using System.Collections;
using UnityEngine;
using Zenject;

[Serializable]
public class PlantInfo : ComponentInfo
{
    public bool IsCrop;
    public bool IsTree;
    public string GrowsOnTile;
    public float GrowTime = 60;

    public override System.Type InstantiationType => typeof(PlantCC);
}

[Serializable]
public class PlantCC : WorldObjectController<PlantInfo>
{
    [Inject] private ModelInfo modelInfo;
    [Inject] private Signal.ParticleEvent particleEvent;
    public float growth = 0;
    int NumberOfGrowthStates
    {
        // With 5 build frames there are 4 states, each adding 0.25 and, at GrowTime 60, waiting 15
        // s.
        get { return Mathf.Max(1, modelInfo.BuildFrames - 1); }
    }

    /// <summary>
    /// Clamp01 in Grow makes the final value exactly 1, so this equality holds once growth is
    /// complete.
    /// </summary>
    public bool IsGrown { get => growth == 1; }

    public override void Init(PlantInfo _type)
    {
        base.Init(_type);
        // Lifted by one voxel of a twelfth of a unit so it sits on top of the soil; once, when
        // created, so a loaded plant keeps its saved position.
        this.gameObject.transform.localPosition += Vector3.up * 1f / 12f;
    }

    void Start()
    {
        voxelModel.SetBuildProgress(growth);
        StartCoroutine(GrowthProcess());
    }

    IEnumerator GrowthProcess()
    {
        while (growth < 1)
        {
            yield return new WaitForSeconds(type.GrowTime / (NumberOfGrowthStates));
            Grow();
        }
    }

    public void Grow(int num = 1)
    {
        // Growth 0.5 with num 3 and 4 states gives 1.25, clamped to 1.
        growth = Mathf.Clamp01(growth + (float)num / NumberOfGrowthStates);
        voxelModel.SetBuildProgress(growth);
        particleEvent.Fire("GrowthParticleSystem", gameObject);
        if (growth >= 1)
        {
            StopAllCoroutines();
            voxelModel.SetBuildProgress(1);
        }
    }

    /// <summary>
    /// Only logs the name and growth value.
    /// </summary>
    public void OnAfterDeserialize()
    {
        Debug.Log("gameObject.name = " + gameObject.name);
        Debug.Log("growth = " + growth);
    }
}

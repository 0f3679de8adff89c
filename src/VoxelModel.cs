/*
 * Wraps one GameObject that shows voxel templates, creating it or taking an injected one. Every
 * mesh swap goes through UniversalVoxelModelUpdater. Build progress and animation frames become
 * indexes into the model's prefab list, with animation frames stored after the build frames.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using Zenject;

public class VoxelModel
{
    [Inject] ObjectMaterialCombiner objectMaterialCombiner;
    [Inject] UniversalVoxelModelUpdater universalVoxelModelUpdater;

    GameObject gameObject;

    public VoxelModel()
    {
        
    }

    /// <summary>
    /// An injected GameObject becomes the target for later Apply calls until Instantiate replaces
    /// it.
    /// </summary>
    [Inject]
	public VoxelModel Init([Inject] GameObject go)
    {
        gameObject = go;
        return this;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public GameObject Instantiate(VoxTemplate voxTemplate)
    {
        // The template is checked with the material combiner before the new GameObject gets its
        // mesh.
        objectMaterialCombiner.CheckPresent(voxTemplate);

        gameObject = new GameObject();
        gameObject.name = voxTemplate.name;

        gameObject.AddComponent<MeshFilter>();
        gameObject.AddComponent<MeshRenderer>();

        Apply(voxTemplate);

        gameObject.isStatic = true;

        return gameObject;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Apply(VoxTemplate voxTemplate)
    {
        universalVoxelModelUpdater.Apply(gameObject, voxTemplate);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void SetBuildProgress(float progress)
    {
        if (gameObject.HasComponent<ConstructionJobCC>())
        {
            gameObject.GetComponent<ConstructionJobCC>().progress = progress;
        }

        // Meta().type must be set here, since this path has no null checks.
        ModelInfo modelInfo = gameObject.Meta().type.modelInfo;

        // The 0.99 factor keeps the index below BuildFrames: with 10 frames, progress 1 gives
        // floor(9.9) = 9 and progress 0.5 gives 4.
        int resultStageIndex = Mathf.FloorToInt(progress * 0.99f * modelInfo.BuildFrames);

        Apply(modelInfo.Prefabs[0][resultStageIndex]);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void SetAnimationFrame(int animationframe, ObjectType otype = null)
    {
        // A given otype takes precedence over the type in the object's metadata.
        ModelInfo modelInfo = (otype ?? gameObject.Meta()?.type)?.modelInfo;

        if(modelInfo != null)
        {
            int resultAnimationStageIndex = modelInfo.BuildFrames + animationframe;

            // The metadata's own prefab list is used when metadata exists; otherwise the model's
            // first prefab list is used.
            if(gameObject.Meta() != null)
            {
                Apply(gameObject.Meta().Prefabs[resultAnimationStageIndex]);
            }

            else
            {
                Apply(modelInfo.Prefabs[0][resultAnimationStageIndex]);
            }
        }   
    }
}

/*
 * Swaps a GameObject's mesh and material to the template for one animation frame of its model.
 */
using UnityEngine;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, true)]
public class SimpleAnimationUtil
{
    [Inject]
    ObjectMaterialCombiner objectMaterialCombiner;

    public void SetAnimationFrame(GameObject go, int animationframe)
    {
        MetaInfo m = go.Meta();

        ModelInfo modelInfo = m?.type?.modelInfo;

        if (modelInfo != null)
        {
            // Animation frames are stored after the build frames: with BuildFrames 4, frame 0 is
            // index 4.
            int resultAnimationStageIndex = modelInfo.BuildFrames + animationframe;

            Debug.Log("f = " + resultAnimationStageIndex);

            Apply(go, go.Meta().Prefabs[resultAnimationStageIndex]);
        }
    }

    public void Apply (GameObject go, VoxTemplate voxTemplate)
    {
        go.GetComponent<MeshFilter>().mesh = voxTemplate.mesh;
        go.GetComponent<MeshRenderer>().material = objectMaterialCombiner.GetMaterial();
    }
}

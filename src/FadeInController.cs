/*
 * Fades an object in from fully transparent. Once fully opaque, it applies the first frame of the
 * type's first prefab to the voxel model and removes itself.
 */
using UnityEngine;

public class FadeInController : MonoBehaviour
{
    [Zenject.Inject] VoxelModel voxelModel;
    void Start()
    {
        gameObject.MakeTransparent(0);
    }

    public float fadeinPerSecond = .1f;
    public float fadeinProgress = 0;

    void Update()
    {
        // At the default 0.1 per second, the fade takes ten seconds.
        fadeinProgress += fadeinPerSecond * Time.deltaTime;
        gameObject.MakeTransparent(fadeinProgress);
        if (fadeinProgress >= 1)
        {
            voxelModel.Apply(gameObject.Meta().type.modelInfo.Prefabs[0][0]);
            Destroy(this);
        }
    }

}

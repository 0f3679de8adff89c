/*
 * Puts a VoxTemplate's mesh and the shared combined material on a GameObject, and ignores a null
 * GameObject.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, true)]
public class UniversalVoxelModelUpdater
{
    [Inject]
    ObjectMaterialCombiner objectMaterialCombiner;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void Apply(GameObject gameObject, VoxTemplate voxTemplate)
    {
        if (gameObject == null) return;

        // UpdateMesh runs whenever meshUpdated is false; this method does not set the flag itself.
        if (!voxTemplate.meshUpdated) objectMaterialCombiner.UpdateMesh(voxTemplate);

        gameObject.GetComponent<MeshFilter>().mesh = voxTemplate.mesh;
        gameObject.GetComponent<MeshRenderer>().material = objectMaterialCombiner.GetMaterial();
    }
}

/*
 * Turns one voxel file into a VoxTemplate per model in the file, each treated as one animation
 * frame. Init must be called first to give the file, name, scale and top-layer flag. Import reads
 * the file once for the model count and once more for each frame; each frame is meshed at
 * 1/resolution units per voxel and can be cut down to its top faces.
 */
using UnityEngine;
using Voxel2Unity;
using Zenject;

public class VoxImporter
{
    [Inject] DiContainer diContainer;
    string file;
    string name;
    int resolution;
    bool toplayeronly;

    public void Init(string file, string name, int resolution, bool toplayeronly)
    {
        this.file = file;
        this.resolution = resolution;
        this.toplayeronly = toplayeronly;
        this.name = name;
    }

    public VoxTemplate[] Import()
    {
        // The file is loaded once here only to read how many models it holds.
        int num_animation_frames = VoxFile.LoadVoxel(file, 1).modelcount;

        VoxTemplate[] templates = new VoxTemplate[num_animation_frames];
        for (int animationframe = 1; animationframe <= num_animation_frames; animationframe++)
        {

            VoxTemplate vt = CreateVoxTemplateForAnimationFrame(animationframe);

            // Frames are numbered from 1 in the file and stored from 0 in the array.
            templates[animationframe-1] = vt;
        }

        return templates;
    }

    private VoxTemplate CreateVoxTemplateForAnimationFrame(int animationframe)
    {
        var chunk = VoxFile.LoadVoxel(file, animationframe);

        var template = CreateMeshForFrame(chunk);

        return template;
    }

    VoxTemplate CreateMeshForFrame(VoxData _chunk)
    {
        Mesh[] mesh = null;
        Texture2D texture = null;

        // Resolution 10 makes each voxel 0.1 units; the offset (0.5, 0, 0.5) goes to the voxel
        // library as the model's pivot.
        new VoxelMesh().CreateVoxelMesh(_chunk, 1f / resolution, new Vector3(0.5f, 0f, 0.5f), ref mesh, ref texture);

        VoxTemplate vt = diContainer.Instantiate<VoxTemplate>();
        vt.texture = texture;
        vt.mesh = mesh[0];
        vt.name = name;

        // The cut runs after vt.mesh is assigned but changes mesh[0] in place, so the template
        // receives the cut mesh.
        if (toplayeronly)
        {
            foreach (var m in mesh)
            {
                MeshSimplifier.CutMesh(m);
            }
        }

        return vt;
    }
}

/// <summary>
/// One frame's mesh and texture; meshUpdated decides whether UniversalVoxelModelUpdater calls
/// UpdateMesh before use.
/// </summary>
public class VoxTemplate
{
    public string name;
    public Texture2D texture;
    public Texture2D icon;
    public Mesh mesh;
    public bool meshUpdated = false;
}

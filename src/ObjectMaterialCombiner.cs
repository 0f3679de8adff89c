/*
 * Packs the textures of every prefab of every object type into one 4096-pixel, point-filtered
 * atlas, builds a single instanced Standard material over it, and remaps mesh UVs into that atlas.
 * Initialize must run before UpdateMesh, CheckPresent or GetMaterial, since it creates the
 * position map and the material they read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

[Bind]
public class ObjectMaterialCombiner
{
    private const int size = 4096;
    private Texture2D atlasTexture;
    private Material material;
    /// <summary>
    /// Maps each source texture to its rectangle in the atlas, as returned by PackTextures in 0 to
    /// 1 UV space.
    /// </summary>
    private Dictionary<Texture2D, Rect> positions;
    [Inject] private ObjectTypeRepo objectTypeRepo;

    public ObjectMaterialCombiner()
    { }

    public void Initialize()
    {
        CreateAtlas();
        CreateMaterial();
    }

    public void UpdateMesh(VoxTemplate voxtemp)
    {
        // A mesh whose texture was not packed is left untouched and is not flagged as updated.
        if (positions.ContainsKey(voxtemp.texture))
        {
            var newpos = positions[voxtemp.texture];
            voxtemp.mesh.uv = voxtemp.mesh.uv.Select(v => ExtGeometry.ApplyTransform(newpos, v)).ToArray();
            voxtemp.mesh.RecalculateNormals();
            voxtemp.meshUpdated = true;
        }
    }

    private void CreateAtlas()
    {
        Debug.Log("Creating Material Combiner Atlas");
        atlasTexture = new Texture2D(size, size) {
            filterMode = FilterMode.Point
        };
        var textures = objectTypeRepo.All
            .SelectMany(ot => ot.modelInfo.Prefabs)
            .SelectMany(pff => pff)
            .Select(pf => pf.texture)
            .ToArray();
        // Packs with two pixels of padding; the returned rectangles line up index by index with
        // the textures array, which the loop below relies on.
        var positionAry = atlasTexture.PackTextures(textures, 2, size);
        positions = new Dictionary<Texture2D, Rect>();
        for (int i = 0; i < textures.Length; i++)
            positions.Add(textures[i], positionAry[i]);
    }

    internal void CheckPresent(VoxTemplate p)
    {
        if (!positions.ContainsKey(p.texture))
            throw new Exception("Texture not in atlas for " + p.name);
    }

    private void CreateMaterial()
    {
        material = new Material(Shader.Find("Standard"));
        material.mainTexture = atlasTexture;
        material.enableInstancing = true;
        material.SetFloat("_Glossiness", 0.25f);

        material.SetInt("_SpecularHighlights", 0);
        material.SetInt("_GlossyReflections", 0);
    }

    public Material GetMaterial()
    {
        return material;
    }
}

/*
 * Reduces a mesh in place to just the triangles whose three vertices all lie exactly at the mesh's
 * greatest y, with compacted vertex, UV and index arrays. A first pass records the qualifying
 * triangles and the vertices they use. A second pass gives each kept vertex a new index and
 * rewrites the triangles through that map.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal static class MeshSimplifier
{
    internal static void CutMesh(Mesh mesh)
    {
        // Triangles are tested against this value with exact float equality, so a face only
        // slightly below the top is dropped.
        var maxHeight = mesh.vertices.Select(v => v.y).Biggest();

        List<Vector3> positions = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<int> triangles = new List<int>();

        // vxMap takes an old vertex index to its position in the new arrays; vx lists kept old
        // indices in first-seen order; tri holds offsets into mesh.triangles where kept triangles
        // start.
        Dictionary<int,int> vxMap = new Dictionary<int, int>();
        List<int> vx = new List<int>();
        List<int> tri = new List<int>();

        for (int i = 0; i < mesh.triangles.Length; i += 3)
        {
            if (mesh.vertices[mesh.triangles[i]].y == maxHeight && mesh.vertices[mesh.triangles[i + 1]].y == maxHeight && mesh.vertices[mesh.triangles[i + 2]].y == maxHeight)
            {
                tri.Add(i);

                vx.SafeAdd(mesh.triangles[i]);
                vx.SafeAdd(mesh.triangles[i+1]);
                vx.SafeAdd(mesh.triangles[i+2]);
            }
        }

        foreach (var j in vx)
        {
            // Example: if vx is [7, 3], vertex 7 becomes 0 and vertex 3 becomes 1; Dictionary.Add
            // throws on a repeated key, so vx must hold each index once.
            vxMap.Add(j,positions.Count);
            positions.Add(mesh.vertices[j]);
            uvs.Add(mesh.uv[j]);
        }

        foreach (var j in tri)
        {
            triangles.Add(vxMap[mesh.triangles[j]]);
            triangles.Add(vxMap[mesh.triangles[j+1]]);
            triangles.Add(vxMap[mesh.triangles[j+2]]);
        }

        // Clearing first drops the old index array, so assigning a shorter vertex array does not
        // leave the mesh's triangles pointing past its end.
        mesh.Clear();
        mesh.vertices = positions.ToArray();
        mesh.uv = uvs.ToArray();
        mesh.triangles = triangles.ToArray();

        mesh.RecalculateNormals();
    }
}

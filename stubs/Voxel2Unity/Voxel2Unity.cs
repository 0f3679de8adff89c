// Stand-in for the Voxel2Unity MagicaVoxel importer (VoxFile, VoxData, VoxelMesh): reads .vox files (format as publicly described) and builds a face mesh plus palette texture.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Voxel2Unity
{
    // One model (animation frame) of a .vox file, in MagicaVoxel axes (z up).
    public class VoxData
    {
        public int modelcount;            // models in the file
        public int frame;                 // 1-based model held here
        public int sizeX, sizeY, sizeZ;
        public byte[] voxels = new byte[0]; // x, y, z, colour index per voxel
        public Color[] palette;           // 256 entries; index 0 unused
    }

    public static class VoxFile
    {
        // Reads the file and keeps model number frame (1-based, clamped to the models present).
        public static VoxData LoadVoxel(string path, int frame)
        {
            using var r = new BinaryReader(File.OpenRead(path));
            if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "VOX ") throw new InvalidDataException("Not a MagicaVoxel file: " + path);
            r.ReadInt32(); // version
            var sizes = new List<int[]>(); var models = new List<byte[]>();
            Color[] pal = null;
            ReadChunks(r, r.BaseStream.Length, sizes, models, ref pal);
            var d = new VoxData { modelcount = Math.Min(sizes.Count, models.Count), palette = pal ?? DefaultPalette() };
            if (d.modelcount == 0) return d;
            d.frame = Math.Clamp(frame, 1, d.modelcount);
            var s = sizes[d.frame - 1];
            d.sizeX = s[0]; d.sizeY = s[1]; d.sizeZ = s[2];
            d.voxels = models[d.frame - 1];
            return d;
        }

        static void ReadChunks(BinaryReader r, long end, List<int[]> sizes, List<byte[]> models, ref Color[] pal)
        {
            while (r.BaseStream.Position + 12 <= end)
            {
                string id = Encoding.ASCII.GetString(r.ReadBytes(4));
                int content = r.ReadInt32(), children = r.ReadInt32();
                long contentEnd = r.BaseStream.Position + content;
                if (id == "SIZE") sizes.Add(new[] { r.ReadInt32(), r.ReadInt32(), r.ReadInt32() });
                else if (id == "XYZI") models.Add(r.ReadBytes(r.ReadInt32() * 4));
                else if (id == "RGBA")
                {
                    pal = new Color[256];
                    for (int i = 0; i < 256; i++)
                    {
                        var b = r.ReadBytes(4);
                        pal[(i + 1) & 255] = new Color(b[0] / 255f, b[1] / 255f, b[2] / 255f, b[3] / 255f);
                    }
                    pal[0] = new Color(0, 0, 0, 0);
                }
                r.BaseStream.Position = contentEnd;
                if (children > 0) ReadChunks(r, contentEnd + children, sizes, models, ref pal);
                r.BaseStream.Position = contentEnd + children;
            }
        }

        // MagicaVoxel's default palette: the 6x6x6 colour cube without black (red slowest, blue fastest, from full to none),
        // then ten-step ramps of red, green, blue and grey (0xee down to 0x11).
        static Color[] DefaultPalette()
        {
            var p = new List<Color> { new Color(0, 0, 0, 0) };
            for (int r = 5; r >= 0; r--) for (int g = 5; g >= 0; g--) for (int b = 5; b >= 0; b--)
                if (r + g + b > 0) p.Add(new Color(r / 5f, g / 5f, b / 5f, 1f));
            int[] ramp = { 0xee, 0xdd, 0xbb, 0xaa, 0x88, 0x77, 0x55, 0x44, 0x22, 0x11 };
            for (int c = 0; c < 4; c++)
                foreach (var v in ramp)
                {
                    float f = v / 255f;
                    p.Add(new Color(c == 0 || c == 3 ? f : 0, c == 1 || c == 3 ? f : 0, c == 2 || c == 3 ? f : 0, 1f));
                }
            return p.ToArray();
        }
    }

    public class VoxelMesh
    {
        // Unity axis and the two edge axes (their cross product is the outward normal) for each face direction.
        static readonly (Vector3 n, Vector3 u, Vector3 v)[] Faces =
        {
            (Vector3.right, Vector3.up, Vector3.forward), (Vector3.left, Vector3.forward, Vector3.up),
            (Vector3.up, Vector3.forward, Vector3.right), (-Vector3.up, Vector3.right, Vector3.forward),
            (Vector3.forward, Vector3.right, Vector3.up), (Vector3.back, Vector3.up, Vector3.right),
        };

        // One mesh for the model in data (visible faces only; MagicaVoxel z becomes Unity y), and a 1-pixel-high texture
        // of the colours used, in order of first use; uv points at each face's colour.
        public void CreateVoxelMesh(VoxData data, float voxelSize, Vector3 pivot, ref Mesh[] meshes, ref Texture2D texture)
        {
            var vox = data.voxels;
            int count = vox.Length / 4;
            var filled = new HashSet<int>();
            var colourSlot = new Dictionary<int, int>();
            for (int i = 0; i < count; i++)
            {
                filled.Add(Key(vox[i * 4], vox[i * 4 + 2], vox[i * 4 + 1]));
                if (!colourSlot.ContainsKey(vox[i * 4 + 3])) colourSlot[vox[i * 4 + 3]] = colourSlot.Count;
            }
            texture = new Texture2D(Math.Max(1, colourSlot.Count), 1) { filterMode = FilterMode.Point, wrapMode = TextureWrapMode.Clamp };
            foreach (var kv in colourSlot) texture.SetPixel(kv.Value, 0, data.palette[kv.Key]);
            texture.Apply();

            var origin = new Vector3(pivot.x * data.sizeX, pivot.y * data.sizeZ, pivot.z * data.sizeY);
            var verts = new List<Vector3>(); var uvs = new List<Vector2>(); var tris = new List<int>();
            for (int i = 0; i < count; i++)
            {
                int x = vox[i * 4], y = vox[i * 4 + 2], z = vox[i * 4 + 1]; // Unity axes
                var uv = new Vector2((colourSlot[vox[i * 4 + 3]] + 0.5f) / texture.width, 0.5f);
                foreach (var (n, u, v) in Faces)
                {
                    if (filled.Contains(Key(x + (int)n.x, y + (int)n.y, z + (int)n.z))) continue;
                    var a = new Vector3(x, y, z) + new Vector3(Math.Max(0, n.x), Math.Max(0, n.y), Math.Max(0, n.z));
                    int b = verts.Count;
                    foreach (var c in new[] { a, a + u, a + u + v, a + v }) { verts.Add((c - origin) * voxelSize); uvs.Add(uv); }
                    tris.AddRange(new[] { b, b + 1, b + 2, b, b + 2, b + 3 });
                }
            }
            var mesh = new Mesh { name = "frame" + data.frame, vertices = verts.ToArray(), uv = uvs.ToArray(), triangles = tris.ToArray() };
            mesh.RecalculateNormals();
            meshes = new[] { mesh };
        }

        static int Key(int x, int y, int z) => (x + 1) | ((y + 1) << 10) | ((z + 1) << 20);
    }
}

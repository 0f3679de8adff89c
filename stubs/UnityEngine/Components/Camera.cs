// Stand-in for the Unity engine (UnityEngine.Camera): a perspective camera's screen/world conversions; renders nothing.
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        const float Near = 0.3f;
        float? asp;

        public float fieldOfView { get; set; } = 60f;
        public float aspect { get => asp ?? (float)PixelW / Math.Max(1, PixelH); set => asp = value; }
        public RenderTexture targetTexture { get; set; }

        // The enabled camera named MainCamera / "Main Camera", else the first enabled one; null when the scenes hold none.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var c in FindObjectsOfType<Camera>())
                {
                    if (!c.enabled) continue;
                    if (c.name == "MainCamera" || c.name == "Main Camera") return c;
                    if (ReferenceEquals(first, null)) first = c;
                }
                return first;
            }
        }

        int PixelW => targetTexture != null ? targetTexture.width : Screen.width;
        int PixelH => targetTexture != null ? targetTexture.height : Screen.height;
        float TanHalf => (float)Math.Tan(fieldOfView * Math.PI / 360.0);

        public Ray ScreenPointToRay(Vector3 position)
        {
            float th = TanHalf;
            var local = new Vector3((2f * position.x / PixelW - 1f) * th * aspect, (2f * position.y / PixelH - 1f) * th, 1f);
            var dir = transform.rotation * local;
            return new Ray(transform.position + dir * Near, dir);
        }

        // x, y in pixels; z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var q = transform.rotation;
            var d = position - transform.position;
            float x = BagsGeometry.Dot(d, q * Vector3.right), y = BagsGeometry.Dot(d, q * Vector3.up), z = BagsGeometry.Dot(d, q * Vector3.forward);
            float th = TanHalf, zz = Math.Abs(z) < 1e-6f ? 1e-6f : z;
            return new Vector3((x / (zz * th * aspect) + 1f) * 0.5f * PixelW, (y / (zz * th) + 1f) * 0.5f * PixelH, z);
        }
    }
}

// Stand-in for the ArrowRenderer script (the project's modified copy): keeps an arc of segment points from start to end; draws nothing.
using System;
using UnityEngine;

public class ArrowRenderer : MonoBehaviour
{
    public Vector3 start, end;
    public Color color = Color.white;
    public float height = 0.5f, speed = 1f, segmentLength = 0.5f;
    public Vector3[] segments = new Vector3[0];

    public void Reset() { start = end = Vector3.zero; segments = new Vector3[0]; }

    public void SetPositions(Vector3 start, Vector3 end) { this.start = start; this.end = end; UpdateSegments(); }

    // Points along a parabola from start to end that rises by height at the middle.
    public void UpdateSegments()
    {
        int n = Math.Max(1, (int)Math.Ceiling((end - start).magnitude / Math.Max(0.01f, segmentLength)));
        var pts = new Vector3[n + 1];
        for (int i = 0; i <= n; i++)
        {
            float t = (float)i / n;
            pts[i] = start + (end - start) * t + Vector3.up * (4f * height * t * (1f - t));
        }
        segments = pts;
    }
}

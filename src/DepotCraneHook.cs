/*
 * Animates a crane hook's height toward a target that callers set as a fraction from 0 to 1. Each
 * Update moves the height at a fixed speed and snaps it to the target once it is within 0.05.
 */
using UnityEngine;

public class DepotCraneHook
{
    private float speed;
    private float targetHeight;
    private readonly float heightMin = 0.45f;
    private readonly float heightSpan = 1f;
    private readonly float maxspeed = 3f;
    private float height = 1f;

    private GameObject gameObject;

    public DepotCraneHook(GameObject hookObject)
    {
        this.gameObject = hookObject;
        SetTargetHeightRelative(1f);
    }

    public void SetTargetHeightRelative(float f)
    {
        this.targetHeight = this.heightMin + (this.heightSpan * Mathf.Clamp01(f));
    }

    public void Update()
    {
        if (Mathf.Abs(this.targetHeight - this.height) < 0.05f)
        {
            this.height = this.targetHeight;
        }
        else
        {
            // Moves at 3 units per second, so going from 1.0 toward 1.45 takes about 0.15 s before
            // the snap.
            this.height += Mathf.Sign(this.targetHeight - this.height) * this.maxspeed * Time.deltaTime;
        }

        this.gameObject.transform.localPosition = Vector3.up * this.height;
    }
}

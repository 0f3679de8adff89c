/*
 * Eases a float or Vector3 from one value to another over a fixed time. The caller advances time
 * with MoveOneFrameForward each frame, reads GetCurrent and stops on Finished. Progress is the
 * clamped elapsed fraction passed through an easing curve and then into Lerp.
 */
using System;
using UnityEngine;

[Serializable]
public class InterpolatedVectorCurve : AbstractInterpolatedCurve<Vector3>
{
    public InterpolatedVectorCurve(Vector3 from, Vector3 to, float totaltime) : base(from, to, totaltime)
    {

    }

    public override Vector3 GetCurrent()
    {
        return Vector3.Lerp(from, to, GetProgress());
    }
}

[Serializable]
public class InterpolatedFloatCurve : AbstractInterpolatedCurve<float>
{
    public InterpolatedFloatCurve(float from, float to, float totaltime) : base(from, to, totaltime)
    {
    }

    public override float GetCurrent()
    {
        return Mathf.Lerp(from, to, GetProgress());
    }
}


[Serializable]
public abstract class AbstractInterpolatedCurve<T>
{
    [SerializeField]
    protected T from;

    [SerializeField]
    protected T to;

    [SerializeField]
    float totaltime;

    [SerializeField]
    float time;

    [SerializeField]
    AnimationCurve curve;

    /// <summary>
    /// Field initializers run before the constructor body, so the keys are (0,0), (0.2,0.1),
    /// (0.8,0.9) and (1,1), which gives a flatter start and end and a steeper middle.
    /// </summary>
    [SerializeField]
    float acc = 0.2f;

    public abstract T GetCurrent();

    public AbstractInterpolatedCurve(T from, T to, float totaltime)
    {
        this.from = from;
        this.to = to;
        this.totaltime = totaltime;
        curve = new AnimationCurve();
        curve.AddKey(0, 0);
        curve.AddKey(acc, acc / 2);
        curve.AddKey(1 - acc, 1 - acc / 2);
        curve.AddKey(1, 1);
    }

    internal bool Finished()
    {
        return time >= totaltime;
    }

    public void MoveOneFrameForward()
    {
        time += Time.deltaTime;
    }

    public float GetProgress()
    {
        // Past the end the fraction clamps to 1: time 3 with totaltime 2 gives 1, and GetCurrent
        // returns to.
        return GetProgress(Mathf.Clamp01(time / totaltime));
    }

    public float GetProgress(float ntime)
    {
        var val = curve.Evaluate(ntime);
        return val;
    }
}

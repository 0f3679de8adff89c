/*
 * Custom yield instructions that Unity polls every frame through keepWaiting. Each one fixes its
 * deadline at construction from scaled Time.time.
 */
using System;
using UnityEngine;

/// <summary>
/// Keeps waiting while the predicate is true; once the deadline passes it throws.
/// </summary>
public class WaitWhileWithTimeout : CustomYieldInstruction
{
    private float timeoutat;
    private Func<bool> m_Predicate;

    public WaitWhileWithTimeout(Func<bool> predicate, float timeout = 10.0f)
    {
        m_Predicate = predicate;
        timeoutat = Time.time + timeout;
    }

    public override bool keepWaiting
    {
        get
        {
            if (Time.time > timeoutat)
                throw new Exception("Timeout reached.");
            return m_Predicate();
        }
    }
}

/// <summary>
/// Keeps waiting until the predicate is true. Past the deadline it logs the caller label and ends
/// the wait instead of throwing, so the coroutine resumes.
/// </summary>
public class WaitUntilWithTimeout : CustomYieldInstruction
{
    private float timeoutat;
    private Func<bool> m_Predicate;
    private string caller;

    public WaitUntilWithTimeout(Func<bool> predicate, string _caller, float timeout = 10.0f)
    {
        caller = _caller;
        m_Predicate = predicate;
        timeoutat = Time.time + timeout;
    }

    public override bool keepWaiting
    {
        get
        {
            // The deadline is checked before the predicate, so once it has passed, a timeout is
            // reported even if the predicate now holds.
            if (Time.time > timeoutat)
            {
                Debug.LogError("Timeout reached: " + caller);
                return false; 
            }
            return !m_Predicate();
        }
    }
}

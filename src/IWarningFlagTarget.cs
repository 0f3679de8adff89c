/*
 * Tells a warning flag whether to show and where in the world to place it.
 */
using UnityEngine;

public interface IWarningFlagTarget
{
    bool Warning();
    UnityEngine.Vector3 WarningFlagPosition();
}

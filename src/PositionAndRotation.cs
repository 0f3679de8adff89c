/*
 * A position with a rotation stored as Euler angles in degrees; eulerRotation turns those angles
 * into a Quaternion.
 */
using UnityEngine;

public struct PositionAndRotation {
    public Vector3 position;
    public Vector3 rotation;

    public Quaternion eulerRotation => Quaternion.Euler(rotation.x, rotation.y, rotation.z);
}

using UnityEngine;

/// <summary>
/// Camera image effect behind the "Bevel" graphics setting; PlayerSettingsWatchdog enables and
/// disables it. It keeps no state of its own.
/// </summary>
public class BevelShaderController : MonoBehaviour
{
}

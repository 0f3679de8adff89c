/*
 * Shows a "Loading" label in a UI Text when asked to load a map.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapLoaderScript : MonoBehaviour
{
    public Text ProgressText;
    private AsyncOperation loadOperation;

    public void LoadMap(string Map)
    {
        ProgressText.text = "Loading";
    }
}

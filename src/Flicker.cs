/*
 * Makes the attached light flicker by easing its intensity each frame toward a random value around
 * the intensity it had at Start.
 */
using UnityEngine;

public class Flicker : MonoBehaviour {

    public float amplitude = 0.5f;
    public float adaptrate = 0.25f;
    public float originalintensity;
    private Light thislight;
    // Use this for initialization
    void Start () {
        thislight = gameObject.GetComponent<Light>();
        originalintensity = thislight.intensity;

    }

    // Update is called once per frame
    void Update () {
        // The target is original * (1 + r * amplitude - amplitude / 2). With amplitude 0.5 it
        // falls between 0.75 and 1.25 of the original, and each frame moves adaptrate of the way
        // to it.
        thislight.intensity = Mathf.Lerp(thislight.intensity, originalintensity + (originalintensity * ((Random.value * amplitude) - amplitude / 2)), adaptrate);
    }
}

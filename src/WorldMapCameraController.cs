/*
 * Drives the world-map camera. Right or middle dragging moves a target across a horizontal plane
 * within set limits. The camera position follows the target through a smoothed velocity, and the
 * scroll wheel sets a normalized zoom height.
 */
using UnityEngine;

public class WorldMapCameraController : MonoBehaviour
{
    public Vector3 position, target, cameraSpeed;
    private Vector3 dragstart;
    public float cameraAcceleration = 0.05f;

    /// <summary>
    /// A horizontal plane at y = 0.5 turns the mouse position into world points for dragging.
    /// </summary>
    private readonly Plane plane = new Plane(Vector3.up, Vector3.up * 0.5f);
    public float zoomSpeed = 30.0f, mousewheelZoomIncrement = 1.0f, stopWhenSlower = 0.1f;
    public float height = 1.0f, heighttarget = 0.75f, heightmin = 100.0f, heightmax = 250.0f;

    public float cameraspeedfactor = 5.0f;

    public float directadapt = 0.5f;

    public float limitx = 150.0f, limity = 300.0f;
    public void Initialize()
    {
        position.x = target.x = 0;
        position.z = target.z = 0;
    }

    private void Update()
    {

        // Velocity is blended toward the remaining offset, so the camera speeds up and then
        // settles on the target.
        cameraSpeed = Util.Lerp(cameraSpeed, target - position, cameraAcceleration);
        position += cameraspeedfactor * cameraSpeed * Time.deltaTime;

        // height runs from 0 to 1 between heightmin and heightmax: the default target 0.75 gives
        // 100 + 150 * 0.75 = 212.5.
        height = Mathf.Clamp01(Mathf.Lerp(height, heighttarget, Time.deltaTime * zoomSpeed));

        gameObject.transform.position = position + Vector3.up * (heightmin + (heightmax - heightmin) * height);
        gameObject.transform.LookAt(position);

        var ray = GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
        if (plane.Raycast(ray, out float enter))
        {
            Vector3 wp = ray.GetPoint(enter);

            if (Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
            {
                dragstart = wp;
            }

            if ((Input.GetMouseButton(1) || Input.GetMouseButton(2)))
            {
                // The target moves against the drag so the map follows the cursor; dragstart is
                // reset each frame so each frame's movement counts only once.
                Vector3 deltav = wp - dragstart;
                target -= deltav * directadapt;

                if (target.x < -limitx) target.x = -limitx;
                if (target.x > limitx) target.x = limitx;
                if (target.z < -limity) target.z = -limity;
                if (target.z > limity) target.z = limity;

                dragstart = wp;
            }

            if (Input.GetAxis("Mouse ScrollWheel") != 0)
            {
                // Scrolling up gives a positive axis value, which lowers heighttarget and zooms
                // in; the result is kept within 0 to 1.
                heighttarget = Mathf.Clamp01(heighttarget - mousewheelZoomIncrement * Input.GetAxis("Mouse ScrollWheel"));
            }
        }
    }
}

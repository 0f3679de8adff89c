/*
 * Labels an object with a modifier name on screen and logs when a left click hits it first.
 */
using UnityEngine;

public class IslandInfo : MonoBehaviour
{
    MapModifierInfo mi;
    
    public void Init(MapModifierInfo _mi)
    {
        mi = _mi;
    }

    void OnGUI()
    {
        var screenpoint = (Vector2)Camera.main.WorldToScreenPoint(transform.position + 1.0f * Vector3.up);
        // Screen y is flipped because GUI rectangles start at the top of the screen and
        // WorldToScreenPoint starts at the bottom; the extra 20 places the label above the point.
        GUI.Label(new Rect(screenpoint.x, Screen.height - screenpoint.y - 20f, 80f, 20f), mi.name);
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit[] hits = Physics.RaycastAll(ray, 1000f);
            // Only the first entry of the RaycastAll result is compared with this object.
            var Selection = hits.Length > 0 ? hits[0].collider.gameObject:null;
            
            Debug.Log(Selection);
            if (Selection == this.gameObject)
            {
                Debug.Log("Loading " + mi.name);
            }
        }
    }
}

/*
 * Floating text above an object: Init sets a random horizontal offset, the color and the text,
 * Update lifts it and fades its alpha, and OnGUI draws it each frame at the projected world point.
 */
using UnityEngine;
using Zenject;

public class DamagePopup : MonoBehaviour
{
    public string text;
    public float alpha = 1;
    public float fadetime = 3;
    public float height = 1.5f;
    public float velocity = 0.2f;
    public float dx;
    public Color color;
    [Inject] private UIRepo uiRepo;

    public void Init(Color _color, string _damage)
    {
        dx = (float)new UnityEngine.Random().NextGaussian(0, 20);
        color = _color;
        text = _damage;
    }

    private void Update()
    {
        // With the defaults, height grows by 0.2 per second while alpha falls from 1 to 0 over 3
        // seconds.
        height += Time.deltaTime * velocity;
        color.a -= Time.deltaTime / fadetime;
        if (color.a <= 0)
            Destroy(this);
    }
    private void OnGUI()
    {
        if (UnityEngine.Camera.main != null)
        {
            Vector2 pos = UnityEngine.Camera.main.WorldToScreenPoint(transform.position + Vector3.up * height);
            // The label box is width/16 wide and a third as tall, so at 1920 pixels it is 120 ×
            // 40; subtracting half of each size centers it, and y is flipped because GUI space
            // starts at the top.
            float cursize = Screen.width / 16;

            // Works on a copy so that the shared style in uiRepo is left unchanged.
            var style = new GUIStyle(uiRepo.StyleDamagePopup);
            style.fontSize = 30;
            style.normal.textColor = color;
            GUI.Label(new Rect(pos.x-(cursize/2) + dx, Screen.height - pos.y - (cursize / 6), cursize, cursize / 3), text, style);
        }
    }
}

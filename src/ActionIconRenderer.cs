/*
 * Draws the current action's icon beside the mouse cursor on every GUI pass, over a translucent
 * dark rounded frame that Start loads once.
 */
using UnityEngine;
using Zenject;

[Bind(Bind.From.NewComponentOnNewGameObject, Bind.As.Single, false, null, null, Bind.SceneMain)]
public class ActionIconRenderer : MonoBehaviour
{
    [Inject]
    InputManager inputManager;

    Texture2D texframe;

    void Start()
    {
        texframe = Resources.Load<Texture2D>("icons/Rectangle-Rounded");
    }

    void OnGUI()
    {
        if (inputManager.currentAction != null && inputManager.currentAction.Icon() != null)
        {
            Texture2D tex = inputManager.currentAction.Icon();


            // Integer division: a 1080-pixel-high screen gives 67, not 67.5, and the margin is
            // 7.5% of that, about 5.
            float size   = Screen.height/16;
            float margin = size*0.075f;

            // The frame is drawn first and is one margin larger on every side, so the icon lands
            // centred on it; y is flipped because GUI coordinates grow downward.
            GUI.DrawTexture(
                new Rect(
                    Input.mousePosition.x + size/2 - margin,
                    Screen.height-Input.mousePosition.y + size/2 - margin,
                    size+2*margin,
                    size+2*margin
                ),
                texframe,
                ScaleMode.StretchToFill,
                true,
                0f,
                new Color(0.0f, 0.0f, 0.0f, 0.675f),
                0f,
                0f
            );
            GUI.DrawTexture(
                new Rect(
                    Input.mousePosition.x + size/2,
                    Screen.height-Input.mousePosition.y + size/2,
                    size,
                    size
                ),
                tex);
        }
    }
}

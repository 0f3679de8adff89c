/*
 * Keeps one shared cursor preview object for the current input action; each frame creates it on
 * demand, refreshes it and moves it to the cursor, and Clear destroys it.
 */
using System.Linq;
using UnityEngine;
using Zenject;

[Bind(Bind.From.NewComponentOnNewGameObject, Bind.As.Single, false, null, null, Bind.SceneMain)]
public class BlueprintManager : MonoBehaviour
{
    [Inject] InputManager inputManager;

    public static GameObject blueprint = null;
    void Update()
    {
        if(blueprint == null && inputManager.currentAction != null)
            // cursor logic
            blueprint = inputManager.currentAction.CreateCursorObject();

        inputManager.currentAction?.UpdateBlueprint(blueprint);
        if(blueprint != null)
            inputManager.currentAction?.UpdateBlueprintPosition(blueprint, MouseController.cursorpos);
    }

    /// <summary>
    /// Resetting the field lets the next Update build a new preview.
    /// </summary>
    public static void Clear()
    {
        if(blueprint != null)
        {
            Destroy(blueprint);
            blueprint = null;
        }
    }
}

/*
 * Draws a selection box around MouseController.hoverRect using four corner objects. Start gives
 * every child mesh of the corners the shared material. Update centres the box on the rect in the
 * x/z plane and pushes each corner out by half the rect size plus diff. The box shows only while
 * an input action is current, rechecked on action changes and UI toggles.
 */
using UnityEngine;
using Zenject;
using UniRx;

[Bind(
    
    Bind.From.ComponentInHierarchy, 
    Bind.As.Single,
    false

    )]

public class SelectionBoxController : MonoBehaviour {

    [Inject] MouseController mouseController;
    [Inject] InputManager inputManager;

    public GameObject mm;
    public GameObject mp;
    public GameObject pp;
    public GameObject pm;

    public Material material;

    [Inject] Signal.ToggleUIVisibility toggleUI;
    [Inject] Signal.UIActionChanged uIActionChanged;

    public float diff = 0.5f;

    bool UIVisible = true;


    void Start () {
        foreach (GameObject filler in new[] { pp, mm, mp, pm }) {
            foreach (Transform t in filler.transform) {
                // Every child of each corner needs a MeshRenderer, or this line throws.
                t.GetComponent<MeshRenderer>().material = material;
            }
        }
        CheckVisibility();

        uIActionChanged.AsObservable.SubscribeVoid(CheckVisibility);
        toggleUI.AsObservable.Subscribe((b) => {
            UIVisible = true;
            CheckVisibility();
        });

    }

    void CheckVisibility () {
        // Deactivating stops Update, but the signal subscriptions keep running, so the box can be
        // shown again.
        gameObject.SetActive(UIVisible && inputManager.currentAction != null);
    }

    void Update () {
        // Example: a rect at (2,3) with size (4,2) has its centre at (4,4); minus 0.5 gives local
        // (3.5,0,3.5).
        transform.localPosition = new Vector3(mouseController.hoverRect.position.x + mouseController.hoverRect.size.x / 2 - 0.5f, 0, mouseController.hoverRect.position.y + mouseController.hoverRect.size.y / 2 - 0.5f);

        // With that rect and diff 0.5, mm sits at (-2.5,0,-1.5), so the corners enclose the rect
        // with a 0.5 margin.
        mm.transform.localPosition = new Vector3(-mouseController.hoverRect.size.x / 2 - diff, 0, -mouseController.hoverRect.size.y / 2 - diff);
        mp.transform.localPosition = new Vector3(-mouseController.hoverRect.size.x / 2 - diff, 0, +mouseController.hoverRect.size.y / 2 + diff);
        pp.transform.localPosition = new Vector3(+mouseController.hoverRect.size.x / 2 + diff, 0, +mouseController.hoverRect.size.y / 2 + diff);
        pm.transform.localPosition = new Vector3(+mouseController.hoverRect.size.x / 2 + diff, 0, -mouseController.hoverRect.size.y / 2 - diff);
    }
}

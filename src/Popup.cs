/*
 * Animates a popup object that stays hidden for a random pause, then plays its animation frames
 * once if it is on screen and on a visible tile, and hides again. PopupFactory spawns a
 * DamagePopup with a colour and text on a new GameObject at the given position.
 */
using System.Collections;
using Zenject;
using UnityEngine;
using System;

public class PopupInfo : ComponentInfo {
    public float Interval;
    public override Type InstantiationType => typeof(PopupCC);
}

[Serializable]
public class PopupCC : WorldObjectController<PopupInfo> {

    void Start () {
        StartCoroutine (StartAnimation ());
    }

    IEnumerator StartAnimation () {
        var ot = gameObject.GetObjectType();
        ModelInfo modelInfo = ot.modelInfo;
        // Each frame lasts a quarter of 1 / AnimationSpeed, so a speed of 2 gives 0.125 seconds
        // per frame.
        var waitFrame = new WaitForSeconds (1 / modelInfo.AnimationSpeed / 4);
        var meshRenderer = gameObject.GetComponent<MeshRenderer> ();
        while (true) {
            meshRenderer.enabled = false;
            // The pause is Interval scaled by 0.5 to 1.5, so an Interval of 4 waits between 2 and
            // 6 seconds.
            yield return new WaitForSeconds (type.Interval * (0.5f + UnityEngine.Random.value));
            if (transform.IsVisible ()) {
                var tile = tileManager.Get(this);
                if (tile?.visible == true) {
                    meshRenderer.enabled = true;
                    for (var frame = 0; frame < modelInfo.AnimationFrames; frame++) {
                        voxelModel.SetAnimationFrame (frame);
                        yield return waitFrame;
                    }
                }
            }
        }
    }
}

[Bind (Bind.From.New, Bind.As.Single, lazy: false, scene: 255)]
public class PopupFactory {
    [Inject]DiContainer diContainer;
    public void Create (Vector3 position, Color color, string text) {
        var go = new GameObject ("RegenPopup");
        go.transform.position=position;
        diContainer.InstantiateComponent<DamagePopup> (go).Init(color,text);
    }
}

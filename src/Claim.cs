/*
 * Defines the claim building: its info adds a claim range and an outpost flag, and its controller
 * holds a colour index. One frame after Start, a claim fires BordersChanged and picks a colour,
 * copying the nearest claim's colour or, for outposts, choosing a random one. SetColor announces
 * each change through two signals and swaps the voxel model to that colour's last prefab.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public class ClaimInfo : BuildingInfo {
    public int ClaimRange;
    public bool IsOutpost;
    public override Type InstantiationType => typeof(ClaimCC);
}

[Serializable]
public class ClaimCC: BuildingCC<ClaimInfo>, ISerializationCallbackReceiver {
    public int color;
    public bool guessed;
    [Inject]private Signal.ClaimColorChanged claimColorChanged;
    [Inject]private Signal.ClaimColorChangedWithSource claimColorChangedWS;
    [Inject]private Signal.BordersChanged bordersChanged;
    [Inject]private ModelInfo modelInfo;
    [Inject]private ReactiveCollection<ClaimCC> claims;
    [InjectOptional]private FogOfWarController fogOfWarController;

    public void SetColor (int _color) {
        color = _color;
        claimColorChanged.Fire();
        claimColorChangedWS.Fire(this);
        var voxTemplate = modelInfo.Prefabs[color].Last();
        voxelModel.Apply (voxTemplate);
    }

    void Start () {
        Observable.TimerFrame (1)
        .Subscribe (_ => bordersChanged.Fire (this));
        Observable.TimerFrame (1)
            .SubscribeVoid (GuessColor);
    }

    void GuessColor () {
        // guessed is a public serialized field, so a loaded claim keeps its stored colour instead
        // of guessing again.
        if (guessed) return;
        guessed = true;

        if (type.IsOutpost == false) {
            var closest = claims.OrderBy (c => c.Dist2 (this)).FirstOrDefault ();
            if (closest != null)
                SetColor (closest.color);
        } else {
            // The int overload excludes the upper bound, so the colour index is 0 to 3.
            SetColor (UnityEngine.Random.Range(0,4));
        }
    }

    void OnDestroy () {
        bordersChanged.Fire (this);
    }

    internal void RealiseClaim () {
        bordersChanged.Fire (this);
        if (fogOfWarController != null)
            fogOfWarController.Reveal (gameObject, type.ClaimRange + 3);
    }

    public void OnAfterDeserialize () {
        SetColor (color);
    }
    public void OnBeforeSerialize () {
    }
}

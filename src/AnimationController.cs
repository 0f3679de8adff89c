/*
 * Drives a voxel model's animation frames, either from a step animation advanced by a shared clock
 * or from frames that callers set directly. Start subscribes Cycle to a clock whose interval comes
 * from the type's animation speed, and OnDestroy unsubscribes it. Cycle advances a counter and may
 * wait for a tick aligned to the step count before starting. RealiseFrame then pushes any changed
 * frame to the model and poses an equipped tool. SetFrame clears the step animation, so later
 * ticks stop changing the frame.
 */
using System;
using UnityEngine;
using Zenject;

public class AnimationController : WorldObjectController<ModelInfo> {

    public int frame;
    public StepAnimation stepAnimation;
    ActorWorkSystem aws;

    public ClockRepository.ClockSignal clockSignal;
    private ObjectType otype;
    private ModelInfo modelInfo;

    [Inject] private AnimationCollection animationCollection;
    [Inject] private ObjectDestroyer objectDestroyer;
    [Inject] private ObjectTypeRepo objectTypeRepo;
    [Inject] private WaitForSecondsPool wfsPool;
    [Inject] private ClockRepository clockRepository;

    public bool inited = false;
    public bool manualMode = false;
    private int currentFrame = -1;

    public int FrameCount {
        get { return type.Prefabs[0].Length; }
    }

    void OnDestroy() {
        if (clockSignal == null) return;
        clockSignal.RemoveListener(Cycle);
    }

    void Start() {
        aws = gameObject.GetComponent<ActorCC>()?.workSystem;

        voxelModel.SetAnimationFrame(0, null);
        // The interval is a quarter of the reciprocal of AnimationSpeed; speed 2 gives 1/2/4 =
        // 0.125 s per tick. Objects asking for the same interval share one signal.
        clockSignal = clockRepository.Get(1f / type.AnimationSpeed / 4f);
        clockSignal.AddListener(Cycle);
        if (ExtGameObject.Meta(gameObject) != null)
        {
            otype = ExtGameObject.GetObjectType(gameObject);
            if (otype == null) throw new NullReferenceException("otype");
            modelInfo = otype.modelInfo;
            if (modelInfo == null) throw new NullReferenceException("modelInfo");
        }
    }

    void Cycle(long i) {
        if (stepAnimation == null) return;
        if (stepAnimation.steps == null) throw new NullReferenceException("stepAnimation.steps");
        // The counter wraps after at least 4 ticks even when the animation has fewer steps; with 3
        // steps it runs 1, 2, 3, 0.
        frame = (frame + 1) % Mathf.Max(4, stepAnimation.steps.Count);
        // This is checked only after initialisation, so the object is destroyed when the counter
        // wraps back to 0 after a full cycle.
        if (type.DestroyAfterAnimationCycle && frame == 0 && inited) {
            objectDestroyer.Destroy(gameObject);
            return;
        }
        if (!inited) {
            // With syncToBeat, playback starts only on a tick index that is a multiple of the step
            // count, so 4-step animations begin on ticks 0, 4, 8 and stay in step with each other.
            if (stepAnimation.syncToBeat && i % stepAnimation.steps.Count != 0) return;
            inited = true;
            frame = 0;
        }
        if (stepAnimation != null) {
            RealiseFrame();
        }
    }

    public void SetAnimation(string s) {
        stepAnimation = animationCollection.Get(s);
        inited = false;
    }

    internal void SetToNextFrame() {
        // SetFrame also clears stepAnimation, so stepping manually stops clock-driven playback.
        SetFrame((currentFrame + 1) % modelInfo.AnimationFrames);
    }

    internal void SetProgress(float v) {
        if (this.gameObject != null && ExtGameObject.Meta(gameObject) != null)
        {
            // Maps progress 0..1 onto frames 0..AnimationFrames-1; with 5 frames, v = 0.5 gives
            // frame 2. This local shadows the field, so the field keeps its old value.
            int currentFrame = Mathf.RoundToInt(v * (modelInfo.AnimationFrames - 1));
            voxelModel.SetAnimationFrame(currentFrame, otype);
        }
    }

    public void SetFrame(int frame) {
        stepAnimation = null;
        // An unchanged frame is skipped, so the model and tool pose are not reapplied.
        if (frame != currentFrame) {
            currentFrame = frame;
            voxelModel.SetAnimationFrame(frame, otype);
            AnimateTool(frame);
        }
    }

    void RealiseFrame() {
        if (this != null && transform != null && transform.IsVisible()) {
            if (voxelModel == null) throw new NullReferenceException("voxelModel");
            // The modulo keeps the step's frame inside the first prefab's frame range.
            int f = stepAnimation.GetFrame(frame) % FrameCount;
            if (f != currentFrame && f < type.Prefabs[0].Length) {
                currentFrame = f;
                voxelModel.SetAnimationFrame(f, null);
                AnimateTool(f);
            }
        }
    }

    private void AnimateTool(int aframe) {
        if (aws == null || aws.equippedToolOrWeapon == null) return;
        var go = aws.equippedToolOrWeapon.gameObject;
        if (go == null) return;
        // Frames 0 to 3 hold the tool in hand and bob it by one twelfth on odd frames (y = 7/12,
        // then 6/12). Frames 4 and 5 use fixed poses, and any later frame hides the tool.
        if (aframe < 4) {
            go.SetActive(true);
            go.transform.localRotation = Quaternion.Euler(-90, 90, 90);
            go.transform.localPosition = new Vector3(1f / 12f, (7 - (aframe % 2)) / 12f, -0.25f);
        }
        else if (aframe == 4) {
            go.SetActive(true);
            go.transform.localRotation = Quaternion.Euler(-90, 0, 90);
            go.transform.localPosition = new Vector3(0.25f, 0.75f, -1f / 24f);
        }
        else if (aframe == 5) {
            go.SetActive(true);
            go.transform.localRotation = Quaternion.Euler(0, 0, 90);
            go.transform.localPosition = new Vector3(0.25f, 0.25f, 0.5f);
        }
        else {
            go.SetActive(false);
        }
    }
}

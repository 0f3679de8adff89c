/*
 * Shows a frames-per-second readout in this object's TextMeshPro text, refreshed on each
 * EverySecond signal.
 */
using Zenject;
using TMPro;
using UnityEngine;
using UniRx;

[Bind(Bind.From.ComponentInHierarchy, Bind.As.Single, true)]
public class FPSDisplay: MonoBehaviour
{
    [Inject] private Signal.EverySecond everySecond;
    [Inject] private PatchInfo patchInfo;
    private TextMeshProUGUI text;

    private int lastSecondFrame;
	private void Start()
    {
        text = GetComponent<TextMeshProUGUI>();
        everySecond.AsObservable.SubscribeVoid(UpdateText).AddTo(this);
    }

	private void UpdateText()
    {
        int frames = Time.renderedFrameCount;

        // Counts frames rendered since the last tick, scaled by Time.timeScale. For example, 60
        // frames at scale 2 read 120, and any count at scale 0 reads 0. The first tick counts
        // every frame since startup, because lastSecondFrame starts at 0.
        text.text = "FPS: " + (frames - lastSecondFrame) * Time.timeScale;

        lastSecondFrame = frames;
    }
}

/*
 * Enables the track-laying button only when the object type repository has a type named
 * tracksstraight. Otherwise it disables the button now and again one frame later.
 */
using UniRx;
using UnityEngine;
using Zenject;

public class TrackLayerActivator : MonoBehaviour
{
    [Inject] private UnlockChecker unlockChecker;
    [Inject] private ObjectTypeRepo objectTypeRepo;

    void Start()
    {
        var mb = GetComponent<WelmeraButton>();
        if (objectTypeRepo.objecttypes.ContainsKey("tracksstraight")) {
            mb.SetButtonEnabled(true);
        }
        else {
            mb.SetButtonEnabled(false);
            Observable.TimerFrame(1).Subscribe(_ => { mb.SetButtonEnabled(false); });
        }
    }
}

/*
 * Destroys its GameObject five seconds after Start; AddTo ends the timer if the component goes
 * first.
 */
using UniRx;
using UnityEngine;

public class AutoRemoveAfter : MonoBehaviour
{
    private void Start()
    {
        Observable.Timer(System.TimeSpan.FromSeconds(5)).Subscribe(_ => Destroy(gameObject)).AddTo(this);
    }
}

/*
 * A speed button that sets the game speed to its own speed value when clicked. It is highlighted
 * whenever Time.timeScale equals that value, and it rechecks on each GameSpeedChanged signal.
 */
using System;
using Signal;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

[Bind(Bind.From.ComponentInHierarchy, Bind.As.Single, true)]
public class GameSpeedController: MonoBehaviour
{
    public float speed;

    [Inject] private GameSpeedChanged speedChange;
    [Inject] private GameSpeed gameSpeed;
    
    private WelmeraButton button;

    [Inject]
    private void Init()
    {
        button = GetComponent<WelmeraButton>();
        button.onClicked.AddListener(() => gameSpeed.Set(speed));
        
        speedChange.AsObservable.SubscribeVoid(UpdateSelectedState);
        // The initial highlight is set by a check one frame later.
        Observable.TimerFrame(1).SubscribeVoid(UpdateSelectedState);
    }

    private void UpdateSelectedState()
    {
        button.SetButtonHighlighted(Time.timeScale == speed);       
    }
}

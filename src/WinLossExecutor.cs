/*
 * Decides the game's outcome once. Whichever of Win or Lose is called first sets gameDecided and
 * fires an EventHappened message; every later call to either does nothing.
 */
using UnityEngine;
using System.Linq;
using Zenject;
using ConcurrentCollections;
using UniRx;
using Signal;
using System;

[Bind(Bind.From.New,
  Bind.As.Single,
  lazy: false)]
public class WinLossExecutor
{
    public bool gameDecided = false;

    [Zenject.Inject]
    Localization localization;

    [Zenject.Inject]
    private Signal.EventHappened eventHappened;

    public void Win()
    {
        if (!gameDecided)
        {
            // GAME OVER, you won!
            Debug.Log("Map won!");
            gameDecided = true;
            // The win message has auto-destroy turned off and plays a jingle, and its text comes
            // from localization.
            eventHappened.Fire(new MessageInfo()
            {
                text = localization.Get("Message.MissionComplete"),
                icon = "Angel",
                autodestroy = false,
                jingle = true,
            });
        }
    }

    public void Lose()
    {
        if (!gameDecided)
        {
            // GAME OVER, you lost.
            gameDecided = true;
            // The lose message uses literal text and leaves the other fields at their defaults.
            eventHappened.Fire(new MessageInfo()
            {
                text = "You have lost!",
                icon = "Enemy",
            });
        }
    }
}

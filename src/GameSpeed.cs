/*
 * Pauses, resumes and sets the global Time.timeScale, and fires GameSpeedChanged after every
 * change.
 */
using Signal;
using UnityEngine;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, true)]
public class GameSpeed
{    
    [Inject] private GameSpeedChanged speedChange;

    public float togglespeed;

    public void Toggle()
    {       
        // togglespeed is 0 until a pause stores the previous scale, so toggling from an untouched
        // paused state stays at 0.
        if (Time.timeScale == 0)
        {
            Time.timeScale = togglespeed;
        } else
        {
            togglespeed = Time.timeScale;
            Time.timeScale = 0;
        }

        speedChange.Fire();
    }

    public void Set(float speed)
    {
        Time.timeScale = speed;
        speedChange.Fire();
    }
}

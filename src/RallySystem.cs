/*
 * Holds at most one rally flag: setting a point removes the old flag, creates a RallyFlag object
 * at the tile's coordinates and fires RallyStateChange, so one set fires it twice, once from the
 * clear.
 */
using UnityEngine;
using Zenject;

[Bind(Bind.From.New)]
public class RallySystem
{
    public GameObject rallyFlag;
    public bool active;
    [Inject] ObjectFactory objectFactory;
    [Inject] ObjectDestroyer objectDestroyer;
    [Inject] Signal.RallyStateChange stateChange;
    public void SetRallyPoint(Tile t)
    {
        ClearRallyPoint();
        rallyFlag = objectFactory.Create("RallyFlag", t.x, t.y);
        stateChange.Fire();
    }

    public void ClearRallyPoint()
    {
        if (rallyFlag != null)
        {
            objectDestroyer.Destroy(rallyFlag);
        }
        stateChange.Fire();
    }
}

/*
 * Draws connector pieces between neighbouring walls. Whenever updateRequired is set, FixedUpdate
 * looks for any wall on the tiles at offsets (1,0) and (0,1). For each offset it creates or
 * destroys a "<type name>Connection" object half a tile that way, turning the second one 90
 * degrees. Since each wall checks only these two offsets, each neighbouring pair gets one
 * connector, built by the wall at the lower coordinate.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using Vexe.Runtime.Extensions;
using Zenject;

[System.Serializable]
public class WallCC : WorldObjectController<WallInfo>

{
    [System.NonSerialized] private GameObject connRight;
    [System.NonSerialized] private GameObject connDown;

    [Inject]
    private ObjectFactory            objectFactory;

    [Inject]
    private ObjectDestroyer          objectDestroyer;

    [Inject]
    private ObjectTypeRepo           objectTypeRepo;

    [Inject]
    ReactiveCollection<WallCC> wallCollection;

    /// <summary>
    /// Starts true so a new wall checks its neighbours on its first FixedUpdate, and is cleared
    /// after each check.
    /// </summary>
    [System.NonSerialized] public bool updateRequired = true;

    void Start()
    {
        // Walls added or removed anywhere set the flag again, so a wall re-checks its neighbours.
        wallCollection.ObserveCountChanged().Subscribe(_ => updateRequired = true).AddTo(this);
    }

    public void FixedUpdate()
    {
        if (updateRequired)
        {
            if (wallCollection.Any(wc => tileManager.Get(wc) == tileManager.Get(gameObject, 1, 0)))
            {
                if (connRight == null)
                {
                    // The connector is created only when missing, so repeated checks keep the
                    // existing one.
                    connRight = objectFactory.Create(objectTypeRepo.Get(type.name + "Connection"), gameObject);
                    connRight.transform.SetParent(gameObject.transform, false);
                    connRight.transform.localPosition = Vector3.right * 0.5f;
                    // This sets world rotation, not local, so the connector ignores the wall's own
                    // rotation.
                    connRight.transform.rotation = Quaternion.AngleAxis(0, Vector3.up);
                }
            }
            else if (connRight != null)
            {
                // When the neighbour is gone, the connector is destroyed and its reference cleared
                // so a later check can create it again.
                objectDestroyer.Destroy(connRight);
                connRight = null;
            }

            if (wallCollection.Any(wc => tileManager.Get(wc) == tileManager.Get(gameObject, 0, 1)))
            {
                if (connDown == null)
                {
                    connDown = objectFactory.Create(objectTypeRepo.Get(type.name + "Connection"), gameObject);
                    connDown.transform.SetParent(gameObject.transform, false);
                    connDown.transform.localPosition = Vector3.forward * 0.5f;
                    connDown.transform.rotation = Quaternion.AngleAxis(90, Vector3.up);
                }
            }
            else if (connDown != null)
            {
                objectDestroyer.Destroy(connDown);
                connDown = null;
            }

            updateRequired = false;
        }
    }
}

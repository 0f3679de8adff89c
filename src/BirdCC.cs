/*
 * Flies a bird at a fixed height. Update moves it forward along its facing each frame at the
 * type's speed, while a coroutine eases its rotation toward a target and replaces the target once
 * it gets close. Targets come from nearby tiles listed in the spawner's SpawnTiles, or otherwise
 * from a random point on the map. Its walk animation starts after a random delay.
 */
using Zenject;
using UnityEngine;
using System.Collections;
using System;
using System.Linq;

[System.Serializable]
public class BirdCC : WorldObjectController<BirdInfo>
{
    //serialized
    public Vector3 target;
    public Vector3 speed;
    /// <summary>
    /// Recomputed by TargetGeneration as the vector from the bird to its target.
    /// </summary>
    public Vector3 delta;

    [Inject] private MapSizeInfo mapSize;

    void Start()
    {
        gameObject.AddSingleComponent<VisibilityUpdater>();

        // Raised once at start; later targets are set at the same height.
        transform.position += type.Height * Vector3.up;

        GenerateNewTarget();
        StartCoroutine(StartAnimation());
        StartCoroutine(TargetGeneration());
    }

    /// <summary>
    /// Once the bird is within 20 units (the squared distance is under 400), a new target is picked
    /// and it turns toward the current target over 200 frames.
    /// </summary>
    IEnumerator TargetGeneration()
    {
        while (true)
        {
            delta = target - transform.position;
            if (delta.sqrMagnitude < 400)
            {
                GenerateNewTarget();
                delta = target - transform.position;
            }

            for (int i = 0; i < 200; i++)
            {
                // Using Time.deltaTime as the lerp factor turns the bird a small fraction each
                // frame; delta stays fixed for the 200 frames even as the bird moves.
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(delta, Vector3.up), Time.deltaTime);
                yield return null;
            }

            yield return Util.EverySecond;
        }
    }



    private IEnumerator StartAnimation()
    {
        // A random 0–2 second delay staggers animations across birds.
        yield return new WaitForSeconds(UnityEngine.Random.value * 2);

        var ctrl = GetComponent<AnimationController>();
        if (ctrl == null) yield break;

        ctrl.SetAnimation("Walk");
    }

    void Update()
    {
        transform.position += transform.rotation * Vector3.forward * type.Speed * Time.deltaTime;
    }

    void GenerateNewTarget()
    {
        // Looks for a tile whose type name is in the spawner's SpawnTiles, passing the search
        // values 30 and 100.
        var t = tileManager.RandomTileAroundWhere(gameObject, tile => gameObject.GetObjectType().CI<SpawnerInfo>().SpawnTiles.Contains(tile.type.name), 30, 100);
        if (t != null)
        {            
            target = (Vector3)t + Vector3.up * type.Height;
        }
        else
        {
            // Fallback is a random point inside the map bounds, at flight height.
            target = new Vector3(UnityEngine.Random.value * (int)mapSize, type.Height, UnityEngine.Random.value * (int)mapSize);
        }
    }
}

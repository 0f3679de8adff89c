/*
 * A pooled action in which an actor works a farm tile for a number of clock-synced cycles and then
 * creates the zone's plant type on that tile. Each cycle fires a Harvest sound and
 * GrowthParticleSystem particles at the actor. After the loop, the plant object is created only
 * when the tile's zone is a FarmZoneCC with a plant type set. The tile is saved as its Vector3
 * position and looked up again through TileManager right after re-injection, with no delayed step.
 */
using UnityEngine;
using Zenject;
using System.Collections;
using System.Collections.Generic;

namespace Actions
{
    [System.Serializable]
    public class Plant : AbstractAction, ISerializationCallbackReceiver
    {
        public Tile tile;
        [SerializeField] private Vector3 _tile;

        [Inject]
        private ObjectFactory objectFactory;

        [Inject]
        private TileManager tileManager;

        [Inject]
        Signal.ParticleEvent particleEvent;
        [Inject]
        Signal.SoundEvent soundEvent;

        [Inject]
        Pool poolInstance;

        public override float Duration()
        {
            return 8.0f; // planting is a bit shorter
        }

        public override string Animation()
        {
            return "Work";
        }

        public override Vector3 gizmoPosition() { return tile; }

        public override void Despawn()
        {
            Reset();
            poolInstance.Despawn(this);
        }

        public class Pool : MemoryPool<Plant>
        {
        }

        public Plant Init(Tile _tile)
        {
            tile = _tile;
            return this;
        }

        public override void RequestResources(List<object> Resources)
        {
            Resources.Add(tile);
        }

        public override IEnumerator TaskExecute(ActorCC actor, float level)
        {
            // The zone is read once before the loop, so a change of zone during the work does not
            // change the outcome.
            FarmZoneCC farm = tile.zone as FarmZoneCC;
            if (actor == null)
            {
                Debug.LogWarning("actor == null");
                yield break;
            }
            AnimationController animationController = actor.GetComponent<AnimationController>();
            ClockRepository.ClockSignal clockSignal = animationController.clockSignal;
            // The cycle count is EffectiveDuration(level) from the base class, compared against an
            // int counter, so a result of 3.5 runs four cycles (i = 0, 1, 2, 3).
            for (int i = 0; i < EffectiveDuration(level); i++)
            {
                if (actor == null)
                {
                    Debug.LogWarning("actor == null");
                    yield break;
                }

                yield return clockSignal.WaitForSync(2);
                soundEvent.Fire("Harvest", actor.gameObject);
                particleEvent.Fire("GrowthParticleSystem", actor.gameObject);
            }

            if (farm != null && farm.planttype != null && tile != null)
            {
                objectFactory.Create(farm.planttype, tile.x, tile.y);
                soundEvent.Fire("Plant", actor.gameObject);
            }
        }


        #region serialization

        public void OnBeforeSerialize()
        {
            _tile = tile;
        }

        public void OnAfterDeserialize()
        {
            ExtInjection.Inject(this);

            tile = tileManager.Get(_tile);
        }
        #endregion serialization
    }

}

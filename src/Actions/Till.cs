/*
 * A pooled action in which an actor works a farm tile in five timed strokes and then creates a
 * Farmland object on it. Each stroke fires farm particles and a Till sound and checks that the
 * actor and the tile's zone still exist, stopping if either is gone. Farmland is created only when
 * the zone is a FarmZoneCC. The tile is claimed as the resource, used as the gizmo position and
 * saved as a Vector3, which TileManager resolves after re-injection.
 */
using UnityEngine;
using Zenject;
using System.Collections;
using System.Collections.Generic;

namespace Actions
{
    [System.Serializable]
    public class Till : AbstractAction, ISerializationCallbackReceiver
    {
        [Inject]
        private ObjectFactory objectFactory;

        [Inject]
        private ObjectDestroyer objectDestroyer;

        [Inject]
        private TileManager tileManager;

        [Inject]
        private TagRepo tagRepo;

        [Inject]
        Signal.ParticleEvent particleEvent;
        [Inject]
        Signal.SoundEvent soundEvent;

        public Tile tile;
        [SerializeField] private Vector3 _tile;

        [Inject]
        Pool poolInstance;

        public override float Duration()
        {
            return 15.0f;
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

        public class Pool : MemoryPool<Till>
        {
        }

        public Till Init(Tile _tile)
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
            // effect
            for (int i = 0; i < 5; i++)
            {
                if (actor == null)
                {
                    Debug.LogWarning("actor == null");
                    yield break;
                }

                if (tile.zone == null)
                {
                    Debug.LogWarning("tile.zone");
                    yield break;
                }

                particleEvent.Fire("FarmParticleSystem", actor.gameObject);
                soundEvent.Fire("Till", actor.gameObject);
                // Each wait is a fifth of EffectiveDuration(level), so the five strokes together
                // last that value. If it returns 15, each stroke waits 3 seconds.
                yield return new WaitForSeconds(EffectiveDuration(level) / 5);
            }

            // A sixth particle burst marks the end. The zone is checked again because it can be
            // gone after the last wait.
            particleEvent.Fire("FarmParticleSystem", actor.gameObject);
            // create Farmland
            if (tile.zone != null && tile.zone is FarmZoneCC)
            {
                soundEvent.Fire("Till", actor.gameObject);
                objectFactory.Create("Farmland", tile.x, tile.y);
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

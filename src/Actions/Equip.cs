/*
 * Pooled half-second action that equips a ToolCC on an actor. TaskExecute waits Duration()
 * seconds, checks that the tool and actor still exist, and calls tool.Equip(actor). The tool is
 * the sole requested resource. On save the tool is stored as a string, and after deserialization
 * its lookup is scheduled once injection has run.
 */
using UnityEngine;
using Zenject;
using UniRx;
using System.Collections.Generic;

namespace Actions {
    [System.Serializable]
    public class Equip : AbstractAction, ISerializationCallbackReceiver {
        public class Pool : MemoryPool<Equip> {}
        [Inject] Actions.Equip.Pool poolInstance;
        
        public ToolCC tool;

        [SerializeField] string _tool;
        
        public override float Duration()
        {
            return 0.5f;
        }

        public override string Animation()
        {
            return "Idle";
        }
        
        public override Vector3 gizmoPosition()
        {
            // Falls back to Vector3.zero when the tool is gone.
            return this.tool != null ? this.tool.transform.position : Vector3.zero;
        }
        
        public override void Despawn() {
            Reset();
            poolInstance.Despawn(this);
        }

        public Equip Init(ToolCC _tool) {
            this.tool = _tool;
            return this;
        }

        public override void RequestResources(List<object> Resources) {
            Resources.Add(tool);
        }
        
        public override System.Collections.IEnumerator TaskExecute(ActorCC actor, float level){
            // Waiting first means a tool or actor lost during the half second ends the task
            // silently instead of equipping.
            yield return new WaitForSeconds(Duration());

            if(tool == null || actor == null) yield break;
            tool.Equip(actor);

            yield return null;
        }
        
        public void OnBeforeSerialize()
        {
            SerializationUtil.MonoBehaviourToString(tool, ref _tool);
        }

        public void OnAfterDeserialize()
        {
            ExtInjection.Inject(this);
            DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
        }

        private void OnDelayedDeserialize()
        {
            SerializationUtil.StringToMonoBehaviour(_tool, ref tool);
        }
    }
}

/*
 * A pooled, serializable queue of actions that one actor runs in order. Init resets a reused
 * instance and loads the queue. Execute is a coroutine that runs the head action, moves it to
 * finishedtasks once it completes and reserves again for what is left. Abort unwinds the whole
 * task only once. OnBeforeSerialize flattens the polymorphic actions into two parallel string
 * lists, and OnAfterDeserialize rebuilds them through the container, so those lists must stay
 * index-aligned.
 */
using System.Collections.Generic;
using Zenject;
using UnityEngine;
using System;
using System.Linq;
using Signal;
using System.Collections;

namespace Actions {
    [Serializable]
    public class Task : ISerializationCallbackReceiver {
        [Inject] TaskTypeRepo taskCollection;
        [Inject] TileManager tileManager;
        [Inject] DiContainer diContainer;
        [Inject] SelectionChanged selectionChanged;
        [InjectOptional] SelectionController selectionController;
        [Inject] Task.Pool poolInstance;

        public TaskType tasktype;
        /// <summary>
        /// Pending actions, where index 0 is the one running. The list itself is not serialized; it
        /// travels through _actiontype and _actionrep instead.
        /// </summary>
        [NonSerialized] public List<AbstractAction> actions = new List<AbstractAction>();
        [NonSerialized] public List<AbstractAction> finishedtasks = new List<AbstractAction>();

        public AbstractAction activetask;
        public bool aborted = false;

        [SerializeField] string _tasktype;
        /// <summary>
        /// _actiontype[i] and _actionrep[i] describe the same action: its short class name and its
        /// JsonUtility form.
        /// </summary>
        [SerializeField] List<string> _actiontype;
        [SerializeField] List<string> _actionrep;

        public void Despawn() {
            poolInstance.Despawn(this);
        }

        public override string ToString() {
            return actions.Select(a => a.ToString()).Cat(", ");
        }

        /// <summary>
        /// Clears every field a previous use from the pool may have left, tasktype included, which
        /// callers assign afterwards.
        /// </summary>
        public Task Init(params AbstractAction[] ats) {
            this.actions.Clear();
            this.finishedtasks.Clear();
            this.aborted = false;
            this.activetask = null;
            this.tasktype = null;
            foreach (var at in ats) this.actions.Add(at);
            return this;
        }

        public void Finish(ActorCC actor) {
            actions.ForEach(ft => ft?.Finish(actor));
        }
        public void BlockResources() {
            finishedtasks.ForEach(ft => ft.BlockResources());
            actions.ForEach(ft => ft.BlockResources());
        }
        /// <summary>
        /// The aborted flag makes repeat calls no-ops. Pending actions are finished, then resources
        /// of both lists are blocked, then pending actions are cancelled. Whatever the actor
        /// carries is dropped on the nearest free tile searched within 30, if one exists.
        /// </summary>
        public void Abort(ActorCC actor) {
            if (aborted) return;
            this.aborted = true;
            this.Finish(actor);
            this.BlockResources();
            foreach (var action in actions)
                action.Cancel(actor);
            var carry = actor.GetComponent<CarryCC>();
            var tile = tileManager.NearestFreeSolidUnreservedTile(actor.gameObject, 30);
            if (carry != null
            && carry.carrying != null
            && tile != null) {
                carry.Drop(tile);
            }
            activetask = null;
        }

        public void ReserveResources() {
            foreach (var action in actions)
                action.Reserve();
        }

        public IEnumerator Execute(ActorCC actor, float level) {
            while (actions.Count > 0) {
                activetask = actions[0];
                actor.gameObject.GetComponent<AnimationController>()?.SetAnimation(activetask.Animation());
                // Waits for the action's own coroutine, which may null activetask or mark it
                // cancelled; both are checked next.
                yield return activetask.TaskExecute(actor, level);

                if (activetask == null || activetask.cancelled || aborted) {
                    Abort(actor);
                    yield break;
                } else {
                    activetask.Finish(actor);
                    finishedtasks.Add(activetask);
                    actions.Remove(activetask);
                    // The finished action is already out of actions, so only the remaining ones
                    // reserve again.
                    this.ReserveResources();
                }
            }
        }

        public void OnBeforeSerialize() {
            _tasktype = tasktype != null ? tasktype.name : null;
            _actiontype = new List<string>();
            _actionrep = new List<string>();
            foreach (var task in actions.ToList()) {
                _actiontype.Add(task.GetType().Name);
                _actionrep.Add(JsonUtility.ToJson(task));
            }
        }

        public void OnAfterDeserialize() {
            ExtInjection.Inject(this);

            if (_tasktype != string.Empty) {
                this.tasktype = taskCollection.Get(_tasktype);
            }

            finishedtasks = new List<AbstractAction>();
            actions = new List<AbstractAction>();
            for (int i = 0; i < _actiontype.Count; i++) {
                // Only classes in the Actions namespace resolve; an unknown name is skipped, so
                // that action is dropped from the restored task.
                Type t = Type.GetType("Actions." + _actiontype[i]);
                if (t != null) {
                    var obj = diContainer.Instantiate(t) as AbstractAction;
                    if (obj == null) Debug.LogError(string.Format("Cannot initialise action of type {0}.", t));
                    if (obj != null) {
                        // Saved fields are written onto an instance the container created, so its
                        // injections come from Instantiate rather than from the JSON.
                        JsonUtility.FromJsonOverwrite(_actionrep[i], obj);
                        actions.Add(obj);
                    }
                }
            }
        }

        public class Pool : MemoryPool<Task> { }
    }
}

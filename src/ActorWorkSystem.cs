/*
 * Tracks an actor's priorities and skill levels per task group and per workshop, and runs the
 * coroutine that picks and executes its tasks. Levels are stored as fractions whose integer part
 * is the level. Each is seeded at random on first lookup, raised by experience at a growing cost,
 * capped at 9, and combined with the equipped tool's effect and the actor's state modifier.
 * TaskGeneratorLoop promotes a queued task or asks the profession for one, then executes it,
 * awards experience and despawns it. Initialize or deserialization must build the priority
 * dictionaries before the loop or ToolTaskType runs. Saving flattens the dictionaries into
 * parallel name and value lists and the tasks into JSON, and loading rebuilds them, re-equipping
 * the tool and re-assigning the tasks in a delayed callback.
 */
using Actions;
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using Zenject;
using System.Linq;

[System.Serializable]
public class ActorWorkSystem : ISerializationCallbackReceiver 
{
    /// <summary>
    /// Keyed by workshop type name; Initialize sets every manual workshop to 0, and any positive
    /// value makes ToolTaskType answer Crafting.
    /// </summary>
    public Dictionary<string, int> workshoppriority;
    /// <summary>
    /// Fractional workshop skill by type name, filled lazily by GetWorkshopLevelBase with a random
    /// start in [1, 3.5).
    /// </summary>
    public Dictionary<string, float> workshoplevel = new Dictionary<string, float>();
    /// <summary>
    /// Null until Initialize or OnAfterDeserialize builds it.
    /// </summary>
    public Dictionary<TaskGroupInfo, int> taskgrouppriority;
    /// <summary>
    /// Fractional task-group skill, filled lazily by GetTaskGroupLevelBase; experience gains cap
    /// each value at 9.
    /// </summary>
    public Dictionary<TaskGroupInfo, float> taskgrouplevel = new Dictionary<TaskGroupInfo, float>();

    /// <summary>
    /// Not serialized directly; persisted as JSON through _task.
    /// </summary>
    [System.NonSerialized] public Task task;
    /// <summary>
    /// Taken over by TaskGeneratorLoop only when task is null.
    /// </summary>
    [System.NonSerialized] public Task queuetask;
    /// <summary>
    /// Keeps the type of the last task started, even after task is cleared.
    /// </summary>
    public TaskType currentTask;
    [NonSerialized] public ActorCC actor;
    public ToolCC equippedToolOrWeapon;


    [Inject] private ObjectTypeRepo objectTypeRepo;
    [Inject] private TaskTypeRepo taskCollection;
    [Inject] private TaskGroupRepo taskGroupRepo;
    [Inject] private TileManager tileManager;
    [Inject] private PopupFactory popupFactory;
    [Inject] private Signal.SoundEvent soundEvent;
    /// <summary>
    /// Optional bindings can be null; the loop checks selectionController before use.
    /// </summary>
    [InjectOptional] private ArrowManager arrowManager;
    [Inject] private Signal.ArrowUpdateRequest arrowUpdateRequest;
    [InjectOptional] private SelectionController selectionController;


    // ##############################################################################
    // SERIALIZATION

    [SerializeField] private List<string> _wagonrep;

    [SerializeField] private string _equippedToolOrWeapon;
    [SerializeField] private string _currentTask;

    /// <summary>
    /// Parallel lists: index i of each K list pairs with index i of its V list, and task groups are
    /// saved by name.
    /// </summary>
    [SerializeField] private List<string> _taskgrouppriorityK;
    [SerializeField] private List<int> _taskgrouppriorityV;
    [SerializeField] private List<string> _taskgrouplevelK;
    [SerializeField] private List<float> _taskgrouplevelV;

    [SerializeField] private List<string> _workshoppriorityK;
    [SerializeField] private List<int> _workshoppriorityV;
    [SerializeField] private List<string> _workshoplevelK;
    [SerializeField] private List<float> _workshoplevelV;

    [SerializeField] private string _task;
    [SerializeField] private string _queuetask;

    /// <summary>
    /// Hold tasks read during deserialization until OnDelayedDeserialize can assign them and
    /// reserve their resources.
    /// </summary>
    Task temptask;
    Task tempqueuetask;





    // ##############################################################################


    public void QueueTask(Task qtask)
    {
        // Resources are reserved at queue time, so they stay held until the loop promotes the
        // task; passing null clears the queue.
        queuetask = qtask;
        if (queuetask != null)
        {
            queuetask.ReserveResources();
        }
    }

    /// <summary>
    /// On first lookup this seeds a random value in [1, 5) and returns its floor, e.g. 3.7 gives
    /// level 3; AddTaskGroupLevelXP relies on this call to create the entry. A null group gives 0.
    /// </summary>
    public int GetTaskGroupLevelBase(TaskGroupInfo tg)
    {
        if (tg == null) return 0;
        return Mathf.FloorToInt(this.taskgrouplevel.GetOrCreate(tg, 1 + UnityEngine.Random.value * 4));
    }

    public int GetTaskGroupLevelToolModifier(TaskGroupInfo tg)
    {
        // The tool's Effect counts only when its TaskType string equals the group name; tg must
        // not be null here.
        return (equippedToolOrWeapon != null && tg.name == equippedToolOrWeapon.type.TaskType) ? equippedToolOrWeapon.Effect : 0;
    }

    /// <summary>
    /// Decides which kind of tool the actor wants: Crafting if any workshop priority is positive,
    /// then Mining, Agriculture and Combat in that order, or null. The indexers throw if one of
    /// these groups is missing from taskgrouppriority.
    /// </summary>
    public string ToolTaskType()
    {
        if (workshoppriority.Values.Any(v => v > 0))
        {
            return "Crafting";
        }

        if (taskgrouppriority[taskGroupRepo.Get("Mining")] > 0)
        {
            return "Mining";
        }

        if (taskgrouppriority[taskGroupRepo.Get("Agriculture")] > 0)
        {
            return "Agriculture";
        }

        if (taskgrouppriority[taskGroupRepo.Get("Combat")] > 0)
        {
            return "Combat";
        }

        return null;
    }

    public void TryUnequip()
    {
        if (equippedToolOrWeapon != null)
        {
            // Drops the tool on the nearest free, solid, unreserved tile found with a search value
            // of 30, then releases its owner.
            tileManager.NearestFreeSolidUnreservedTile(actor.gameObject, 30).ProcessDrop(equippedToolOrWeapon.gameObject, null);
            equippedToolOrWeapon.owner = null;
        }
    }

    public bool IsArmed
    {
        get { return equippedToolOrWeapon != null && equippedToolOrWeapon.type.TaskType == "Combat"; }
    }

    public int GetTaskGroupLevel(TaskGroupInfo tg)
    {
        // Sums base, tool and state modifiers and clamps at 0; base 3, tool 2 and state -6 give 0.
        return Mathf.Max(0, GetTaskGroupLevelBase(tg) + GetTaskGroupLevelToolModifier(tg) + actor.GetActorStateModifier());
    }

    public float GetWorkshopLevelBase(ObjectType wt)
    {
        // Returns the raw fractional value, unlike the floored task-group base, and seeds it in
        // [1, 3.5).
        return this.workshoplevel.GetOrCreate(wt.name, 1 + UnityEngine.Random.value * 2.5f);
    }

    internal void SetTask(Task t)
    {
        task = t;
        if (task != null)
        {
            task.ReserveResources();
        }
    }

    public float GetWorkshopLevelToolModifier(ObjectType wt)
    {
        // A Crafting tool adds its Effect to every workshop type alike.
        return (equippedToolOrWeapon != null && "Crafting" == equippedToolOrWeapon.type.TaskType) ? equippedToolOrWeapon.Effect : 0;
    }

    public float GetWorkshopLevel(ObjectType wt)
    {
        return Mathf.Max(0, GetWorkshopLevelBase(wt) + GetWorkshopLevelToolModifier(wt) + actor.GetActorStateModifier());
    }


    /// <summary>
    /// Skipped for a null group and for actor types that gain no experience. The gain is divided by
    /// a cost that doubles per level.
    /// </summary>
    public void AddTaskGroupLevelXP(TaskGroupInfo tg, float amount = 0.25f)
    {
        if (tg == null) return;
        if (!actor.type.GainsExperience)
        {
            return;
        }

        // Called only to seed the entry, so the indexer on the next line finds it.
        GetTaskGroupLevelBase(tg);
        float stat = taskgrouplevel[tg];

        // Cost is 3 + 2^level: level 1 needs 5 and level 4 needs 19. At stat 2.5 with amount 0.25
        // and factor 1, the gain is 0.25 / 7 ≈ 0.036.
        float needed = 3 + Mathf.Pow(2, Mathf.FloorToInt(stat));
        stat += amount * tg.ExperienceFactor / needed;

        // A level-up is detected when the floor of the stored old value differs from the floor of
        // the new one; this fires the jingle and a popup showing the new level.
        if (Mathf.FloorToInt(taskgrouplevel[tg]) != Mathf.FloorToInt(stat))
        {
            soundEvent.Fire("JingleLevelUp", null);

            popupFactory
                .Create(actor.transform.position, Color.yellow, tg.name + "\nLVL↑ " + Mathf.FloorToInt(stat));
        }
        // The cap is applied after the popup check; at 9 the cost is 515, so the floor never
        // changes again.
        if (stat > 9) stat = 9;
        this.taskgrouplevel.AddReplace(tg, stat);

    }

    public float GetSpeed()
    {
        // The multiplier is 0.7 + 0.15 × modifier, floored at 0.5: a modifier of 0 gives 0.7, +2
        // gives 1.0, and -2 gives 0.4, which is raised to 0.5.
        return actor.type.Speed * Mathf.Max(0.5f, 0.7f + 0.15f * actor.GetActorStateModifier());
    }

    /// <summary>
    /// Uses the same curve as AddTaskGroupLevelXP, but applies the raw amount with no experience
    /// factor and no actor-type check.
    /// </summary>
    public void AddWorkshopLevelXP(ObjectType wt, float amount = 0.25f)
    {
        // Seeds the entry, so workshoplevel[wt.name] below exists.
        float stat = GetWorkshopLevelBase(wt);

        float needed = 3 + Mathf.Pow(2, Mathf.FloorToInt(stat));

        stat += amount / needed;

        if (Mathf.FloorToInt(workshoplevel[wt.name]) != Mathf.FloorToInt(stat))
        {
            soundEvent.Fire("JingleLevelUp", null);

            popupFactory
                .Create(actor.transform.position, Color.yellow, wt.localizedName + "\nLVL↑ " + Mathf.FloorToInt(stat));
        }
        if (stat > 9) stat = 9;
        this.workshoplevel.AddReplace(wt.name, stat);
    }


    internal void Abort()
    {
        if (task != null)
        {
            // Lets the task undo its work; clearing task makes the loop skip XP and Despawn for
            // it.
            task.Abort(actor);
            task = null;
        }
    }

    /// <summary>
    /// Runs until the actor dies, optionally after a quarter-second start delay.
    /// </summary>
    public IEnumerator TaskGeneratorLoop(bool immediately)
    {
        if (!immediately) yield return Util.QuarterSecond;

        while (!actor.dead)
        {
            if (task == null)
            {
                if (queuetask != null)
                {
                    task = queuetask;
                    // A promoted task reserves resources again, on top of the reservation made in
                    // QueueTask.
                    task.ReserveResources();
                    queuetask = null;
                }
                else
                {
                    // Waits for the profession's search; if task is still null afterwards, the
                    // else branch below idles half a second.
                    yield return actor.profession.GetBestTask();
                }
            }

            if (task != null)
            {
                currentTask = task.tasktype;

                // The arrow refresh fires only while this actor is selected.
                if (selectionController != null && selectionController.SelectedActors.Contains(actor)) arrowUpdateRequest.Fire();

                if (task.tasktype != null && task.tasktype.taskGroup != null)
                {
                    // The task group's level is passed to the task as its skill value.
                    yield return task.Execute(actor, GetTaskGroupLevel(task.tasktype.taskGroup));

                    // Abort can null task or mark it aborted during execution; only a completed
                    // task earns experience.
                    if (task != null && task.tasktype != null && !task.aborted)
                    {
                        AddTaskGroupLevelXP(task.tasktype.taskGroup, 0.25f);
                    }
                }
                else
                {
                    // Tasks without a group run at skill 0 and earn no experience.
                    yield return task.Execute(actor, 0);
                }


                // Task cleared mid-execution, e.g. by Abort: there is nothing to despawn.
                if (task == null) continue;

                task.Despawn();

                // Clearing task lets the next iteration fetch or promote a new one.
                task = null;
            }
            else
            {
                yield return Util.HalfSecond;
            }

        }

    }

    internal void Initialize(ActorCC actor)
    {
        // Stored first because DefaultTaskGroupPriority and the loop read the actor.
        this.actor = actor;

        // Gives every task group in the repository a priority; levels are not set here and stay
        // lazy.
        this.taskgrouppriority = taskGroupRepo
            .TaskGroupsByPriority
            .ToDictionary(tg => tg, tg => DefaultTaskGroupPriority(actor, tg));

        // An actor type with exactly one task group gets priority 1 for it, whatever the default
        // was.
        if (actor.type.TaskGroups.Count() == 1)
            this.taskgrouppriority[taskGroupRepo.Get(actor.type.TaskGroups[0])] = 1;

        this.workshoppriority = objectTypeRepo.ManualWorkshops
            .ToDictionary(ot => ot.name, ot => 0);
    }

    private static int DefaultTaskGroupPriority(ActorCC actor, TaskGroupInfo tg)
    {
        // Groups the actor type lacks get 0; otherwise player-faction actors use DefaultPriority
        // and the rest use DefaultPriorityForAnimals.
        if (!actor.type.TaskGroups.Contains(tg.name)) return 0;
        return actor.faction == Faction.Player ? tg.DefaultPriority : tg.DefaultPriorityForAnimals;
    }




    // ##############################################################################

    public void OnBeforeSerialize()
    {
        SerializationUtil.MonoBehaviourToString(equippedToolOrWeapon, ref _equippedToolOrWeapon);
        _currentTask = currentTask != null ? currentTask.name : null;

        // The lists are rewritten only when both dictionaries exist; otherwise the previous list
        // contents are saved.
        if (taskgrouppriority != null && taskgrouplevel != null)
        {
            _taskgrouppriorityK = taskgrouppriority.Select(e => e.Key.name).ToList();
            _taskgrouppriorityV = taskgrouppriority.Select(e => e.Value).ToList();
            _taskgrouplevelK = taskgrouplevel.Select(e => e.Key.name).ToList();
            _taskgrouplevelV = taskgrouplevel.Select(e => e.Value).ToList();
        }

        if (workshoppriority != null && workshoplevel != null)
        {
            _workshoppriorityK = workshoppriority.Select(e => e.Key).ToList();
            _workshoppriorityV = workshoppriority.Select(e => e.Value).ToList();
            _workshoplevelK = workshoplevel.Select(e => e.Key).ToList();
            _workshoplevelV = workshoplevel.Select(e => e.Value).ToList();
        }

        // Tasks are saved as JSON; loading treats null or empty strings as no task.
        _task = JsonUtility.ToJson(task);
        _queuetask = JsonUtility.ToJson(queuetask);
    }

    public void OnAfterDeserialize()
    {
        // Injection must come first, because the repository lookups below need it.
        this.Inject();

        if (_currentTask != string.Empty)
        {
            currentTask = taskCollection.Get(_currentTask);
        }

        // Each dictionary is rebuilt from scratch. Every K list must be non-null and no longer
        // than its V list, and a duplicate name makes Add throw.
        taskgrouppriority = new Dictionary<TaskGroupInfo, int>();
        for (int i = 0; i < _taskgrouppriorityK.Count(); i++)
        {
            taskgrouppriority.Add(taskGroupRepo.Get(_taskgrouppriorityK.ElementAt(i)), _taskgrouppriorityV.ElementAt(i));
        }
        taskgrouplevel = new Dictionary<TaskGroupInfo, float>();
        for (int i = 0; i < _taskgrouplevelK.Count(); i++)
        {
            taskgrouplevel.Add(taskGroupRepo.Get(_taskgrouplevelK.ElementAt(i)), _taskgrouplevelV.ElementAt(i));
        }
        workshoppriority = new Dictionary<string, int>();
        for (int i = 0; i < _workshoppriorityK.Count(); i++)
        {
            workshoppriority.Add(_workshoppriorityK.ElementAt(i), _workshoppriorityV.ElementAt(i));
        }
        workshoplevel = new Dictionary<string, float>();
        for (int i = 0; i < _workshoplevelK.Count(); i++)
        {
            workshoplevel.Add(_workshoplevelK.ElementAt(i), _workshoplevelV.ElementAt(i));
        }

        // Reset so tasks from an earlier deserialization are not assigned again.
        temptask = null;
        tempqueuetask = null;

        if (_task != null && _task != string.Empty)
        {
            temptask = JsonUtility.FromJson<Task>(_task);
        }
        if (_queuetask != null && _queuetask != string.Empty)
        {
            tempqueuetask = JsonUtility.FromJson<Task>(_queuetask);
        }

        // Unity restricts engine calls during deserialization callbacks, so finding the tool and
        // reserving task resources wait for this scheduled callback.
        DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
    }

    private void OnDelayedDeserialize()
    {

        ToolCC tool = null;
        // The tool is resolved from its saved string and re-equipped to the actor.
        SerializationUtil.StringToMonoBehaviour(_equippedToolOrWeapon, ref tool);

        if (tool != null)
        {
            tool.Equip(actor);
        }


        if (temptask != null)
        {
            // SetTask and QueueTask re-reserve resources for the restored tasks.
            SetTask(temptask);
        }
        if (tempqueuetask != null)
        {
            QueueTask(tempqueuetask);
        }
    }

    

}

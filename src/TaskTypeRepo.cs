/*
 * Holds every task type, filled once when the container injects Init. Each entry ties a name and a
 * task group to a generator method from one of the behaviour classes. Profession and Task look
 * types up by name with Get or by group with ByGroup. List order is registration order, and
 * ByGroup keeps that order.
 */
using System.Collections.Generic;
using System.Linq;
using Actions;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, scene: Bind.SceneAll)]
public class TaskTypeRepo {
    public List<TaskType> tasks = new List<TaskType>();

    public TaskTypeRepo() { }

    [Inject] void Init(
        TaskGroupRepo taskGroupRepo,
        BehavioursProduction behavioursProduction,
        BehavioursNeeds behavioursNeeds,
        BehavioursIdle behavioursIdle,
        BehavioursLogistics behavioursLogistics,
        BehavioursCombat behavioursCombat,
        BehavioursAgriculture behavioursAgriculture) {
        // Group names resolve through TaskGroupRepo here, and each generator delegate binds to the
        // injected behaviour instance.
        Add("Attack", behavioursCombat.Attack, taskGroupRepo.Get("Combat"));
        Add("Rally", behavioursCombat.Rally, taskGroupRepo.Get("Combat"));

        Add("Construct", behavioursProduction.Construct, taskGroupRepo.Get("Construction"));
        Add("Deconstruct", behavioursProduction.Deconstruct, taskGroupRepo.Get("Construction"));

        Add("Mine", behavioursProduction.Mine, taskGroupRepo.Get("Mining"));
        Add("Produce", behavioursProduction.Produce, taskGroupRepo.Get("Crafting"));
        Add("Power", behavioursProduction.Power, taskGroupRepo.Get("Power"));

        Add("Clean", behavioursLogistics.Clean, taskGroupRepo.Get("Logistics"));
        Add("Load", behavioursLogistics.Load, taskGroupRepo.Get("Logistics"));
        Add("Unload", behavioursLogistics.Unload, taskGroupRepo.Get("Logistics"));
        Add("Stockpile", behavioursLogistics.Stockpile, taskGroupRepo.Get("Logistics"));
        Add("LogisticsSystem", behavioursLogistics.LogisticsSystem, taskGroupRepo.Get("Logistics"));
        Add("LoadOntoBelt", behavioursLogistics.LoadOntoBelt, taskGroupRepo.Get("Logistics"));

        Add("Equip", behavioursNeeds.Equip, taskGroupRepo.Get("Needs"));
        Add("Unequip", behavioursNeeds.Unequip, taskGroupRepo.Get("Needs"));
        Add("Drink", behavioursNeeds.Drink, taskGroupRepo.Get("Needs"));
        Add("Eat", behavioursNeeds.Eat, taskGroupRepo.Get("Needs"));
        Add("MoveIntoHouse", behavioursNeeds.MoveIntoHouse, taskGroupRepo.Get("Needs"));
        Add("Socialize", behavioursNeeds.Socialize, taskGroupRepo.Get("Needs"));
        Add("Sleep", behavioursNeeds.Sleep, taskGroupRepo.Get("Needs"));

        Add("Idle", behavioursIdle.Idle, taskGroupRepo.Get("Idle"));
        Add("Wander", behavioursIdle.Wander, taskGroupRepo.Get("Idle"));

        Add("HarvestCrop", behavioursAgriculture.HarvestCrop, taskGroupRepo.Get("Agriculture"));
        Add("HarvestTree", behavioursAgriculture.HarvestTree, taskGroupRepo.Get("Agriculture"));
        Add("PlantCrop", behavioursAgriculture.PlantCrop, taskGroupRepo.Get("Agriculture"));
        Add("PlantTree", behavioursAgriculture.PlantTree, taskGroupRepo.Get("Agriculture"));
        Add("Till", behavioursAgriculture.Till, taskGroupRepo.Get("Agriculture"));
    }

    internal TaskType Get(string name) {
        // Returns null for an unknown name and throws if a name was registered twice.
        return tasks.SingleOrDefault(t => t.name == name);
    }

    void Add(string name, TaskType.Gen generator, TaskGroupInfo taskGroupInfo) {
        tasks.Add(new TaskType { name = name, Generator = generator, taskGroup = taskGroupInfo });
    }

    public IEnumerable<TaskType> ByGroup(TaskGroupInfo tg) {
        // Keeps registration order, which becomes the order Profession tries types within a group.
        return tasks.Where(t => t.taskGroup == tg);
    }

}

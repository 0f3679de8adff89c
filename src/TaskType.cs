/*
 * Pairs a task name and group with the generator that builds one.
 */
using UnityEngine;
using Actions;

public class TaskType {
    public delegate Task Gen(ActorCC actor);
    public Gen Generator;
    public TaskGroupInfo taskGroup;
    public string name;
}

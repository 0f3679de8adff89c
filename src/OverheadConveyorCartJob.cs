/*
 * Drives one cart through a delivery: it travels along the network to the source conveyor, lowers
 * the hook and loads the item, lifts, travels to the target, lowers and drops, then lifts again.
 * Init plans both paths up front and ends the job at once if either cannot be found. The cart
 * calls Process once per frame, and Process only writes the two velocities passed in, which the
 * cart then applies. Paths shrink as their nodes are reached and are saved by conveyor name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class OverheadConveyorCartJob : ISerializationCallbackReceiver
{
    [Inject]
    OverheadConveyorNetworkManager networkManager;

    public GameObject item;
    public OverheadConveyorCC source;
    public OverheadConveyorCC target;
    public OverheadConveyorCartCC cart;

    public Vector3 targetPosition;

    List<GraphNode<OverheadConveyorCC>> pathToPickup;
    List<GraphNode<OverheadConveyorCC>> pathToTarget;

    public State state = State.GOTO_PICKUP;

    [SerializeField]
    List<string> _pathToPickup;
    [SerializeField]
    List<string> _pathToTarget;
    [SerializeField]
    string _item;
    [SerializeField]
    string _source;
    [SerializeField]
    string _target;
    [SerializeField]
    string _cart;


    public void Init(GameObject item, OverheadConveyorCC source, OverheadConveyorCC target, OverheadConveyorCartCC cart)
    {
        this.item = item;
        this.source = source;
        this.target = target;
        this.cart = cart;
        pathToPickup = networkManager.GetPath(cart.Conveyor, source)?.ToList();
        pathToTarget = networkManager.GetPath(source, target)?.ToList();

        if (pathToPickup == null || pathToTarget == null)
        {
            state = State.FINISHED;
        }
    }

    /// <summary>
    /// The members follow the order of a delivery, and OnDelayedDeserialize compares states with
    /// &lt;, so any new state must keep that order.
    /// </summary>
    public enum State
    {
        GOTO_PICKUP,
        PICKUP,
        LIFT,
        GOTO_DELIVERY,
        DROP,
        LIFT_BACK,
        FINISHED
    }


    public void Process(ref Vector3 targetVelocity, ref float targetHeight)
    {
        switch (state)
        {
            case State.GOTO_PICKUP:
                if(FollowPath(pathToPickup, ref targetVelocity))
                {
                    state = State.PICKUP;
                }
                break;
            // While the hook moves up or down, the cart keeps steering onto the conveyor, so it
            // stays centred over it.
            case State.PICKUP:
                GotoPosition(source, ref targetVelocity);
                if (GotoHeight(cart.type.HeightLowered, ref targetHeight))
                {
                    cart.Load(item);
                    state = State.LIFT;
                }
                break;
            case State.LIFT:
                GotoPosition(source, ref targetVelocity);
                if(GotoHeight(cart.type.HeightElevated, ref targetHeight))
                {
                    state = State.GOTO_DELIVERY;
                }
                break;
            case State.GOTO_DELIVERY:
                if (FollowPath(pathToTarget, ref targetVelocity))
                {
                    state = State.DROP;
                }
                break;
            case State.DROP:
                GotoPosition(target, ref targetVelocity);
                if (GotoHeight(cart.type.HeightLowered, ref targetHeight))
                {
                    cart.DropOff(target.tile);
                    state = State.LIFT_BACK;
                }
                break;
            case State.LIFT_BACK:
                GotoPosition(target, ref targetVelocity);
                if (GotoHeight(cart.type.HeightElevated, ref targetHeight))
                {
                    state = State.FINISHED;
                }
                break;

        }
    }

    /// <summary>
    /// With the default heights the hook travels 0.875 between levels, and the step counts as done
    /// within 0.1 of h, not exactly at it.
    /// </summary>
    bool GotoHeight(float h, ref float verticalVelocity)
    {
        var diff = h - cart.height;
        verticalVelocity = Mathf.Sign(diff) * cart.type.VerticalSpeed;
        if(Mathf.Abs(diff) < Mathf.Abs(verticalVelocity * Time.deltaTime))
        {
            verticalVelocity = diff * Time.deltaTime;
        }
        return Mathf.Abs(cart.height - h) < 0.1f;
    }

    void GotoPosition(Component target, ref Vector3 velocity)
    {
        var diff = target.transform.position - cart.transform.position;
        velocity = diff.normalized * cart.type.Speed;
        // When a full step would overshoot, the velocity is cut so that one frame lands on the
        // target: Speed 1, deltaTime 0.02 and 0.01 left give 0.5.
        if(diff.sqrMagnitude < (velocity.sqrMagnitude * Time.deltaTime * Time.deltaTime))
        {
            velocity = diff / Time.deltaTime;
        }
    }

    /// <summary>
    /// A path starts with the node its search started from, so the cart first settles on its
    /// current conveyor. Reached nodes are removed from the list, and true comes only once it is
    /// empty.
    /// </summary>
    public bool FollowPath(List<GraphNode<OverheadConveyorCC>> path, ref Vector3 targetVelocity)
    {
        if (path.Count() > 0)
        {
            GotoPosition((OverheadConveyorCC)path[0], ref targetVelocity);
            if (((OverheadConveyorCC)path[0]).Dist2(cart) < 0.01f)
            {
                path.RemoveAt(0);
            }

            return false;
        }

        return true;
    }

    public void OnBeforeSerialize()
    {
        if (item != null)
        {
            ReflectionSerializer.Serialize(this);
            // Only the nodes still ahead are stored, because reached ones have already been
            // removed.
            _pathToPickup = pathToPickup.Select(e => ((OverheadConveyorCC)e).name).ToList();
            _pathToTarget = pathToTarget.Select(e => ((OverheadConveyorCC)e).name).ToList();
        }
    }

    public void OnAfterDeserialize()
    {
        ReflectionSerializer.Deserialize(this);
        DelayedDeserializationBehaviour.Schedule(OnDelayedDeserialize);
    }

    void OnDelayedDeserialize()
    {
        // The reservation is restored on load until the item is dropped, and names are looked up
        // again in GoDict once objects have been recreated.
        if (item != null && state < State.LIFT_BACK)
            this.Reserve(item);
        // The rebuilt lists hold only the nodes that were still ahead when saved.
        pathToPickup = _pathToPickup.Select<string, GraphNode<OverheadConveyorCC>>(e => MetaRepository.GoDict.SafeGetByKey(e).GetComponent<OverheadConveyorCC>()).ToList();
        pathToTarget = _pathToTarget.Select<string, GraphNode<OverheadConveyorCC>>(e => MetaRepository.GoDict.SafeGetByKey(e).GetComponent<OverheadConveyorCC>()).ToList();
    }
}

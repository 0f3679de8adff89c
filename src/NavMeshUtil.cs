/*
 * Returns a transform's NavMeshAgent, creating one with fixed movement settings when none exists
 * and first snapping the transform onto the nearest nav mesh point.
 */
using UnityEngine;
using UnityEngine.AI;
using Zenject;

public class NavMeshUtil {
    public Transform transform;

    public NavMeshHit? CheckPosition () {
        // Searches within 3 units, using area mask 1, so only the first nav mesh area is sampled.
        var found = NavMesh.SamplePosition (transform.position, out var hit, 3, 1);
        return found ? (NavMeshHit? )hit : null;
    }

    public NavMeshAgent GetAgent () {
        NavMeshAgent navMeshAgent = transform.GetComponent<NavMeshAgent> ();
        if (navMeshAgent != null)
            return navMeshAgent;
        var navMeshHit = CheckPosition ();
        // When no point is found, the agent is added at the current position unchanged.
        if (navMeshHit != null)
            transform.position = navMeshHit.Value.position;
        navMeshAgent = transform.gameObject.AddComponent<NavMeshAgent> ();
        navMeshAgent.baseOffset = 0;
        navMeshAgent.height = 0.5f;
        navMeshAgent.radius = 0.25f;
        navMeshAgent.stoppingDistance = 0;
        navMeshAgent.angularSpeed = 999;
        navMeshAgent.speed = 9 * 10;
        navMeshAgent.acceleration = 10 * 10;
        return navMeshAgent;
    }
}

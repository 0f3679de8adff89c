/*
 * A static thread-safe queue of deferred actions. Schedule adds to it and Execute drains it; an
 * action that throws is logged and the rest still run.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using UnityEngine;

public static class DelayedDeserializationBehaviour {

    private static ConcurrentQueue<Action> actions = new ConcurrentQueue<Action>();
    
	public static void Execute() {
        // Actions that a running action enqueues are also run before Execute returns.
        while(actions.Count()>0) {
            try {
                Action act;
                if (actions.TryDequeue(out act))
                    act();
            }
            catch (Exception e) {
                Debug.LogError(e.ToString());
            }
        }
	}

	public static void Schedule(Action a) {
		actions.Enqueue(a);
	}
}

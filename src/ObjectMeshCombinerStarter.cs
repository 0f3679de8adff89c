/*
 * Starts every ObjectMeshCombiner found in the scene, then yields frame by frame until all of them
 * have been destroyed; their destruction is how completion is detected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


using Zenject;

[Bind(Bind.From.New, Bind.As.Single, true, null, null, Bind.SceneAll)]
public class ObjectMeshCombinerStarter
{
    public IEnumerator StartAndWaitForCompletion()
    {
        ObjectMeshCombiner[] combiners = UnityEngine.Object.FindObjectsOfType<ObjectMeshCombiner>();
        foreach (var combiner in combiners)
        {
            if (combiner != null)
                combiner.BeginCombinationProcess();
        }
        Debug.Log($"combiners.Count() = {combiners.Count()}");

        // c != null uses Unity's overloaded equality, so a destroyed combiner compares equal to
        // null even though the array still holds it.
        while (combiners.Any(c => c != null))
        {
            yield return null;
        }
    }
}

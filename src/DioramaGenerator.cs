/*
 * Builds the small main-menu diorama. It clears earlier children, has the tile factory create
 * tiles and adds overhangs, then waits until every mesh combiner is done. After that it places a
 * settler, a torch and a grown tree and reveals all tiles. Initialize is a coroutine that
 * MainMenuLoad yields on, so its caller waits for the whole sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenject;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using System.Runtime.CompilerServices;
using UniRx;

[Bind(Bind.From.ComponentInHierarchy, Bind.As.Single, true, null, null, Bind.SceneMenu)]
public class DioramaGenerator : MonoBehaviour
{
    [Inject] ObjectFactory objectFactory;
    [Inject] ObjectTypeRepo objectTypeRepo;
    [Inject] TileManager tileManager;
    [Inject] TileFactoryFromMapGeneration tileFactory;
    [Inject] ObjectMeshCombinerStarter meshCombiner;
    [Inject] OverhangFactory overhangFactory;

    public List<ScriptableObject> RelevantAssets = new List<ScriptableObject>();

    public IEnumerator Initialize()
    {
        gameObject.ClearChildren();
        Debug.Log($"tm.CreateTiles()");
        yield return tileFactory.CreateTiles(true);
        overhangFactory.CreateOverhangsForTiles();
        yield return meshCombiner.StartAndWaitForCompletion();

        // One extra frame passes after mesh combining and before any objects are placed.
        yield return null;
        
        objectFactory.Create(objectTypeRepo.Get("SettlerMale"), 3, 4);
        objectFactory.Create(objectTypeRepo.Get("Torch"), 6, 5);
        GameObject tree = objectFactory.Create(objectTypeRepo.Get("Tree"), 2, 5);
        PlantCC plantCC = tree.GetComponent<PlantCC>();
        // Grow(1000) is applied only when the created tree carries a PlantCC; otherwise the tree
        // stays as created.
        if (plantCC != null)
            plantCC.Grow(1000);

        // Tiles are made visible only after every object has been placed.
        foreach(Tile t in tileManager.AllTiles())
        {
            t.MakeVisible();
        }
    }
}

/*
 * Exercises UI behaviour: selecting a log through the selection controller, and the tower and
 * spawner info panels built through the container. The selection test subscribes to the two
 * injected signals before selecting. It then asserts right after the call without yielding, so
 * both signals must fire synchronously inside SelectObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;
using ModestTree;
using System;
using UniRx;

namespace Tests
{
    [System.Serializable]
    public class BasicUITest : AbstractMapBasedTest
    {

        [Inject]
        Signal.SelectionChanged selectionChanged;
        [Inject]
        Signal.ArrowUpdateRequest arrowUpdateRequest;
        [Inject]
        SelectionController selectionController;

        [UnityTest]
        public IEnumerator SelectALog()
        {
            GameObject log = objectFactory.Create(objectTypeRepo.Get("Log"), 3, 3);
            Assert.IsEqual(selectionController.SelectedObject, null);
            bool selectionChangedFired = false;
            bool arrowUpdateRequestFired = false;
            // The subscriptions come before the selection, since a signal fired earlier would not
            // set these flags.
            selectionChanged.AsObservable.Subscribe(_ => { selectionChangedFired = true; });
            arrowUpdateRequest.AsObservable.Subscribe(_ => { arrowUpdateRequestFired = true; });
            RunGeneralConsistencyTests();
            selectionController.SelectObject(log);
            Assert.IsEqual(selectionController.SelectedObject, log);
            Assert.IsEqual(selectionChangedFired, true);
            Assert.IsEqual(arrowUpdateRequestFired, true);
            RunGeneralConsistencyTests();
            yield break;
        }

        [UnityTest]
        public IEnumerator TowerAndSpawnerPanelsKeepFollowButton()
        {
            // The selections sit on inactive objects, so they never update; neither panel has
            // other widgets, so the follow button is its only child.
            var selected = new GameObject("Selected");
            selected.SetActive(false);
            // InstantiateComponent adds the panel through the Zenject container, so its injected
            // fields are filled before Initialize is called.
            var tower = Container.InstantiateComponent<TowerIPC>(new GameObject("TowerIPC"));
            tower.Initialize(selected.AddComponent<TowerCC>());
            tower.UpdateUI();
            var spawner = Container.InstantiateComponent<SpawnerIPC>(new GameObject("SpawnerIPC"));
            spawner.Initialize(selected.AddComponent<EnemySpawnerCC>());
            spawner.UpdateUI();
            // One frame passes before the child counts are read, so any changes the panels make on
            // their next update are included.
            yield return null;
            Assert.IsEqual(tower.transform.childCount, 1);
            Assert.IsEqual(spawner.transform.childCount, 1);
        }
    }
}

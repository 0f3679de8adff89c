/*
 * Marks an object as a loading job. On Start it joins the shared job collection and shows a marker
 * above the object. On destroy it leaves the collection and removes the marker.
 */
using UnityEngine;
using Zenject;
using UniRx;
using System.Collections.Generic;

public class LoadingJobCC : WorldObjectController<ComponentInfo>{
    public GameObject mark;

    [Inject]
    ObjectFactory objectFactory;
    [Inject]
    ObjectDestroyer objectDestroyer;
    [Inject]
    ReactiveCollection<LoadingJobCC> loadingJobCC;

    void OnDestroy() {
        loadingJobCC.Remove(this);
        if (mark.Meta() != null) {
            objectDestroyer.Destroy(mark);
        }

    }

    public void Start() {
        loadingJobCC.Add(this);
        mark = objectFactory.Create("MarkLoad");
        mark.transform.SetParent(gameObject.transform, false);
        // The marker height is the model height, with a minimum of 0.75.
        mark.transform.localPosition = Mathf.Max(gameObject.Meta().type.modelInfo.Height, 0.75f) * Vector3.up;
        mark.transform.rotation = Quaternion.Euler(0, 0, 0);
    }
}

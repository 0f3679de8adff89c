/*
 * Shows a warning flag over an object while its target reports a warning. Init starts a one-second
 * poll tied to this component's lifetime. Each poll creates or shows the flag when the warning
 * starts and hides it when the warning ends. The flag is destroyed along with the component.
 */
using System;
using UnityEngine;
using Zenject;
using UniRx;

public class WarningFlagSpawnerCC : MonoBehaviour {
    [NonSerialized]
    public GameObject flag;

    [Inject]
    ObjectFactory objectFactory;
    [Inject]
    ObjectDestroyer objectDestroyer;
    [Inject]
    MiningExecutor miningExecutor;
    IWarningFlagTarget target;

    public void Init(IWarningFlagTarget _target){
        target = _target;
        // AddTo(this) disposes the subscription when this component's GameObject is destroyed.
        Observable.Interval(TimeSpan.FromSeconds(1)).SubscribeVoid(Check).AddTo(this);
    }

    void OnDestroy(){
        if (flag != null && flag.Meta() != null){
            objectDestroyer.Destroy(flag);
        }
    }
    
    bool ShouldSpawnFlag(){
        return target!= null && target.Warning();
    }

    public bool Active(){
        return flag != null && flag.activeSelf;
    }

    public void Check(){
        // Acts only when the wanted state differs from the flag's current state, so repeated polls
        // change nothing.
        if (ShouldSpawnFlag() && !Active()){
            SetActive(true);
        } else if(!ShouldSpawnFlag() && Active()){
            SetActive(false);
        }
    }


    public void SetActive(bool active){
        if(active){
            if (flag == null){
                CreateFlag();
            }
            flag.SetActive(true);
        } else if (flag != null){
            flag.SetActive(false);
        }
    }

    void CreateFlag(){
        flag = objectFactory.Create("WarningFlag");
        flag.transform.SetParent(gameObject.transform, false);
        flag.GetComponent<MeshRenderer>().enabled = true;
        PlaceFlag();
    }

    void PlaceFlag(){
        if (flag == null) return;
        flag.transform.rotation = Quaternion.identity;
        // The flag is placed only here, at creation, at the target's reported position with its
        // world rotation reset.
        if (target != null) {
            flag.transform.position = target.WarningFlagPosition();
        }
    }

}

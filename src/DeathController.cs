/*
 * On Start, plays the Dead animation and removes the navigation agent. Each frame it then fades
 * the object from the model's alpha toward zero over 1 / deathPerSecond seconds, 2 by default, and
 * destroys it once progress reaches 1.
 */
using UnityEngine;
using Zenject;

[System.Serializable]
public class DeathController : MetaWorldObjectController
{
    public float deathProgress;
    public float deathPerSecond = 0.5f;
    [Inject] ObjectDestroyer objectDestroyer;

    void Start()
    {
        var ctrl = gameObject.GetComponent<AnimationController>();

        if (ctrl != null) ctrl.SetAnimation("Dead");

        gameObject.SafeRemoveComponent<UnityEngine.AI.NavMeshAgent>();
    }

    void Update()
    {
    	deathProgress += deathPerSecond * Time.deltaTime;
        // Transparency is (1 - progress) × model alpha; at progress 0.5 and alpha 1 this gives
        // 0.5.
        gameObject.MakeTransparent( (1-deathProgress) * gameObject.GetObjectType().modelInfo.Alpha);
    	if (deathProgress >= 1) {
    		objectDestroyer.Destroy(gameObject);
    	}
    }

}

/*
 * Tracks hit points for a world object, regenerating them over time and handling damage and death.
 * Start removes the component when no type was set; otherwise it starts a once-a-second heal loop.
 * Damage shows effects and a popup, subtracts the damage, and calls Die at zero or below. Die
 * hands actors over to a DeathController, reports friendly deaths, and destroys enemy spawners
 * outright.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;
using System;

[Serializable]
public class HitpointCC: WorldObjectController<HitpointInfo> {
    [Inject]private UIRepo uiRepo;
    [Inject]private ObjectDestroyer objectDestroyer;
    [Inject]private PopupFactory popupFactory;
    [Inject]private DiContainer diContainer;
    [Inject]private PlayerSettings playerSettings;
    [Inject]private Signal.ActorDied actorDied;
    [Inject]private Signal.EventHappened eventHappened;
    [Inject]private Signal.ParticleEvent particleEvent;
    public int hitpoints;
    public float healprogress=0;

    /// <summary>
    /// A fraction rather than a percentage: 30 of 120 hit points gives 0.25, and with no type the
    /// divisor is 1.
    /// </summary>
    public float HealthPercentage => (float)hitpoints / (type?.MaxHitpoints??1);

    public override void Init (HitpointInfo _type) {
        base.Init (_type);
        hitpoints = type.MaxHitpoints;
    }

    void Start () {
        if (type == null) {
            Destroy (this);return;
        }
        StartCoroutine (HealRoutine ());

    }

    IEnumerator HealRoutine() {
        while (true) {
            if (hitpoints < type.MaxHitpoints) {
                // RegenPerSecond accumulates on each tick; once the total reaches 1 it resets and
                // HealRate points are added, so a RegenPerSecond of 0.25 heals every fourth
                // second.
                healprogress += type.RegenPerSecond;
                if (healprogress >= 1) {
                    healprogress = 0;
                    hitpoints += type.HealRate;
                    popupFactory.Create(transform.position,Color.green,"+"+type.HealRate);
                }
            }
            yield return Util.EverySecond;
        }
    }

    public void Damage (int damage, bool crit=false) {
        particleEvent.Fire("HitParticleSystem", gameObject);
        if (playerSettings.HitAnimations) {
            StartCoroutine (nameof (HitAnimation));
        }
        popupFactory.Create(transform.position,
            gameObject.Meta().faction == Faction.Player ? uiRepo.ColorWarning : uiRepo.ColorSelected,
            damage.ToString());
        hitpoints -= damage;
        Debug.Log ($"{damage} damage dealt to {gameObject.name}, new hitpoints: {hitpoints}.");
        // The dead check keeps an actor already killed from dying twice. Objects without an
        // ActorCC, such as spawner buildings, skip the dead check.
        var actor = GetComponent<ActorCC>();
        if (hitpoints <= 0 && (actor == null || !actor.dead)) {
            // Clamped to 0 so the stored value does not stay negative after a lethal hit.
            hitpoints = 0;
            Die ();
        }
    }

    public void Die () {
        Debug.Log ($"{gameObject.Meta ()?.givenname??gameObject.name} died.");
        particleEvent.Fire ("DeathParticleSystem",gameObject);
        var actorCC = GetComponent<ActorCC> ();
        // An actor that already has a DeathController is not killed again.
        if (actorCC != null && GetComponent <DeathController>() == null) {
            actorCC.Kill ();
            if (Faction.Player.isFriendly (gameObject.Meta ().faction)) {
                eventHappened.Fire(new MessageInfo {
                    text = (gameObject.Meta () ? .givenname ?? gameObject.name) + " has died.",
                    icon = "Enemy",
                    place = tileManager.Get (gameObject, 0, 0)
                });
            }
            var dcc = diContainer.InstantiateComponent<DeathController> (gameObject);
            // Larger creatures decay more slowly: 100 max hit points gives 1 / 10 * 5 = 0.5, and
            // 25 gives 1.
            dcc.deathPerSecond = 1 / Mathf.Sqrt (type.MaxHitpoints) * 5;
            actorDied.Fire ();
            // Removing this component also stops its heal coroutine.
            Destroy (this);
        }
        var spawnerCC = GetComponent<EnemySpawnerCC> ();
        if (spawnerCC != null) {
            eventHappened.Fire(new MessageInfo {
                text = "Enemy building destroyed.",
                icon = "Fight",
                place = tileManager.Get (gameObject, 0, 0)
            });
            objectDestroyer.Destroy (gameObject);
        }
    }

    IEnumerator HitAnimation () {
        // Shrinks by 11/12 and restores by 12/11 an eighth of a second later, so a scale of 1.2
        // goes to 1.1 and back.
        gameObject.transform.localScale = (11f / 12f) * gameObject.transform.localScale;
        yield return Util.EighthSecond;
        gameObject.transform.localScale = (12f / 11f) * gameObject.transform.localScale;
    }
}

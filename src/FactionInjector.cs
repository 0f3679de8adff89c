/*
 * Defines the three fixed factions and their hostility rules. The instances are static and built
 * outside the DI container, so FactionInjecter fills their injected fields when the container
 * constructs it. Each faction keeps an All list of its actors, which other code (such as the fog
 * of war) reads. Player and Enemy are hostile only to each other, and Neutral is hostile to
 * nobody.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single, false, null, null, 9)]
public class FactionInjecter
{
    [Inject]
    private void Init(DiContainer Container)
    {
        // Until these calls run, each faction's tileManager and localization are null, so
        // LocalizedName and FindTresspassers would fail.
        Container.Inject(Faction.Neutral);
        Container.Inject(Faction.Enemy);
        Container.Inject(Faction.Player);
    }
}


public abstract class Faction
{
    public List<ActorCC> All = new List<ActorCC>();
    [Inject] private readonly TileManager tileManager;
    public static Faction Player = new PlayerFaction();
    public static Faction Enemy = new EnemyFaction();
    public static Faction Neutral = new NeutralFaction();
    [Inject] private readonly Localization localization;
    protected Faction() { }

    /// <summary>
    /// The lookup key is "Faction." plus the ToString name, for example "Faction.Player".
    /// </summary>
    public string LocalizedName { get { return localization.Get("Faction." + ToString()); } }
    public virtual bool isHostile(Faction f) { return false; }
    public virtual bool hasHome() { return false; }
    public bool isPlayer { get { return this == Player; } }
    public bool isHostile(ActorCC ac) { return isHostile(ac.faction); }
    /// <summary>
    /// Friendliness means being the same faction, so Neutral is friendly only to itself.
    /// </summary>
    public bool isFriendly(Faction f) { return this == f; }
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    bool InTerritory(MonoBehaviour mb) { return tileManager.Get(mb.gameObject)?.faction == this; }
    public bool OfFaction(MetaWorldObjectController ac) { return ac.faction == this; }
    /// <summary>
    /// The result is null for Neutral, since its EnemiesOfThisFaction returns null. Otherwise it
    /// yields living enemies standing on tiles this faction owns.
    /// </summary>
    public IEnumerable<ActorCC> FindTresspassers() { return EnemiesOfThisFaction()?.Where(ActorCC.Alive).Where(InTerritory); }
    public virtual IEnumerable<ActorCC> EnemiesOfThisFaction() { return null; }

    public static Faction FromString(string f)
    {
        if (f == "Player") return Player;
        if(f == "Enemy") return Enemy;
        if(f == "Neutral") return Neutral;
        // A null or empty string gives no faction; any other unknown name throws.
        if(f == string.Empty || f == null) return null;
        throw new System.ArgumentException("Invalid faction " + f);
    }
}

public class PlayerFaction : Faction
{
    public PlayerFaction() { }
    public override bool hasHome() { return true; }
    public override bool isHostile(Faction f) { return f == Faction.Enemy; }
    /// <summary>
    /// The player's enemies are the live list of enemy actors, not a copy.
    /// </summary>
    public override IEnumerable<ActorCC> EnemiesOfThisFaction() { return Faction.Enemy.All; }
    public override string ToString() { return "Player"; }
}

public class EnemyFaction : Faction
{
    public EnemyFaction() { }
    public override bool isHostile(Faction f) { return f == Faction.Player; }
    public override IEnumerable<ActorCC> EnemiesOfThisFaction() { return Faction.Player.All; }
    public override string ToString() { return "Enemy"; }
}

public class NeutralFaction : Faction
{
    public NeutralFaction() { }
    public override string ToString() { return "Neutral"; }
}

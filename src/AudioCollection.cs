/*
 * Groups the game's sound effects into named slots, one SimpleAudioCollection per field, edited as
 * a single asset. AudioPlayerSystem looks these fields up by name through reflection. So each
 * public field name is the string that sound and ambience events must carry. Renaming a field
 * makes events using the old name log an error and play nothing.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Collections/Audio")]
[Bind(Bind.From.PrefabInstance, Bind.As.Single, true, "audio/AudioCollection", null, Bind.SceneAll)]
public class AudioCollection : ScriptableObject {
    [Header("Ambient sounds")]
    public SimpleAudioCollection
        WaterAmbiance,
        Thunder;

    [Space(10)]
    [Header("Task related sounds")]
    public SimpleAudioCollection
        Construct,
        Deconstruct,
        Till,
        Plant,
        Harvest,
        Drop,
        Load,
        Unload,
        MineStone,
        MineWood;

    [Space(10)]
    [Header("Combat sounds")]
    public SimpleAudioCollection
        MeleeCombat;

    [Space(10)]
    [Header("Need sounds")]
    public SimpleAudioCollection
        Drink;


    [Space(10)]
    [Header("Animal sounds")]
    public SimpleAudioCollection
        Cow,
        Pig,
        Sheep,
        SeaGull,
        Bird,
        Crickets,
        Owl;

    [Space(10)]
    [Header("UI jingles")]
    public SimpleAudioCollection
        JingleObjectiveComplete,
        JingleMessage,
        JingleLevelUp;

    [Space(10)]
    [Header("UI other")]
    public SimpleAudioCollection
        Click,
        PlaceBuilding,
        PlaceZone,
        ClickConfirm;



}

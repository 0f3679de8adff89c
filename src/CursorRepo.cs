/*
 * Asset holding one cursor texture per action mode; actions return one of them, as DoBuild returns
 * construct.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Collections/CursorRepo")]
    [Bind(Bind.From.PrefabInstance, Bind.As.Single, true, "ui/Repo/CursorRepo", null, Bind.SceneAll)]
public class CursorRepo : ScriptableObject
{
    public Texture2D normal;
    public Texture2D construct;
    public Texture2D mine;
    public Texture2D load;
    public Texture2D attack;
    public Texture2D zone;
}

/*
 * Debug build panel that lists every object type marked for it, sorted by localized name, treats
 * each one as buildable, and on a choice switches input to DoDebugBuild with that type.
 */
using System.Linq;
using Zenject;

public class DebugBuildPanel : BuildPanel
{
    [Inject] private ObjectTypeRepo objectTypeRepo;

    public static bool DebugBuildUsed;

    public override UnityEngine.Vector2 PanelSize
    {
        get
        {
            return new UnityEngine.Vector2(700, 450);
        }
    }

    public override System.Collections.Generic.IEnumerable<ObjectType> types()
    {
        return objectTypeRepo.All.Where(ot => ot.ShowInDebugBuildPanel).OrderBy(t => t.localizedName);
    }

    public override bool Buildable(ObjectType type)
    {
        return true;
    }

    public override void CreateBuildDo(ObjectType _type)
    {
        // Records that debug building was used.
        DebugBuildUsed = true;

        (inputManager.SetAction("DoDebugBuild") as DoDebugBuild).SetType(_type);
    }
}

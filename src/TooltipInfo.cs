/*
 * Holds tooltip text in one of two forms: ready-made main and extra lines, or only a localization
 * key whose texts the tooltip shower fills in later.
 */
using System.Linq;
using Zenject;

public class TooltipInfo
{
    public string tooltipTextMain;
    public string localizationBaseKey;
    public string[] tooltipTextAdditional;

    [Inject]
    private DiContainer diContainer;

    public TooltipInfo(string text, params string[] additional)
    {
        tooltipTextMain         = text;
        tooltipTextAdditional   = additional;
    }
    public TooltipInfo(ObjectType type)
    {
        // Injection must run first because diContainer is used two lines below.
        ExtInjection.Inject(this);
        tooltipTextMain = type.localizedName;
        ObjectTypeTextInfo info = diContainer.Instantiate<ObjectTypeTextInfo>();
        tooltipTextAdditional = info.GetTooltipTexts(type).ToArray();
    }
    public TooltipInfo(string text)
    {
        localizationBaseKey     = text;
    }
}

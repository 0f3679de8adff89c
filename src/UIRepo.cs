/*
 * Holds prefab, texture, style and colour references for the UI and builds widgets from them, with
 * each factory instantiating its prefab under the given parent. After injection, the inspector-set
 * colours are copied into static fields, so code without a UIRepo instance reads the same values.
 * Composite factories chain extension helpers to size, label, colour, add a tooltip to or wire the
 * new object.
 */
using UnityEngine;
using UnityEngine.Events;
using Zenject;

[CreateAssetMenu(menuName = "Collections/UIRepo")]
[Bind(Bind.From.PrefabInstance, Bind.As.Single, true, "ui/Repo/UIRepo", null, Bind.SceneAll)]
public class UIRepo : ScriptableObject
{
    public GUIStyle StyleDamagePopup;
    public Texture  HealthbarBG;
    public Texture  HealthbarFG;
    public Texture  HealthbarWarn;
    public Texture  HealthbarCrit;

    public GameObject _HorizontalPanel;
    public GameObject _HorizontalLine;
    public GameObject _Label;
    public GameObject _Title;
    public GameObject _IconButton;
    public GameObject _IconGridContainer;
    public GameObject _VerticalContainer;
    public GameObject _LabelButtonWithIcon;
    public GameObject _LabelButtonWithTwoIcons;
    public GameObject _IconLabel;
    public GameObject _TextButton;

    /// <summary>
    /// Instance colours are editable on the asset. The static copies start with the same defaults
    /// and follow edits only once TransferToStatic has run.
    /// </summary>
    public Color ColorSelected= new Color(1.00f, 0.91f, 0.56f);
    public Color ColorWarning = new Color(1.00f, 0.80f, 0.20f);
    public Color ColorNormal  = new Color(0.35f, 0.35f, 0.35f);
    public Color ColorActiveText = new Color(0.9f, 0.9f, 0.9f);
    public Color colorHighlighted = Color.green;
    public Color colorImpossible = new Color(0.2f,0.2f,0.2f);
    
    
    public static Color COLORSELECTED=new Color(1.00f, 0.91f, 0.56f);
    public static Color COLORWARNING=new Color(1.00f, 0.80f, 0.20f);
    public static Color COLORNORMAL=new Color(0.35f, 0.35f, 0.35f);
    public static Color COLORACTIVETEXT=new Color(0.9f, 0.9f, 0.9f);
    public static Color COLORHIGHLIGHTED = Color.green;
    public static Color COLORIMPOSSIBLE = new Color(0.2f,0.2f,0.2f);

    [Inject] private Signal.IconGeneratorFinished iconGeneratorFinished;

    /// <summary>
    /// An [Inject] method is called by the container after field injection, so from then on the
    /// static colours reflect this asset's values.
    /// </summary>
    [Inject]
    private void TransferToStatic()
    {
        COLORSELECTED = ColorSelected;
        COLORWARNING    = ColorWarning;
        COLORNORMAL     = ColorNormal;
        COLORACTIVETEXT = ColorActiveText;
        COLORHIGHLIGHTED = colorHighlighted;
        COLORIMPOSSIBLE = colorImpossible;
    }

    public GameObject HR(GameObject parent)
    {
        return Instantiate(_HorizontalLine, parent.transform);
    }

    public GameObject IconGridContainer(GameObject parent, int rows = 1)
    {
        // Height scales with the row count at 50 per row, so rows = 3 gives 150; VerticalContainer
        // uses 22 per row.
        return Instantiate(_IconGridContainer, parent.transform).UIOverrideHeight(50 * rows);
    }
        
    public GameObject VerticalContainer(GameObject parent, int rows = 1)
    {
        return Instantiate(_VerticalContainer, parent.transform).UIOverrideHeight(22 * rows);
    }
        
    public GameObject Label(GameObject parent)
    {
        return Instantiate(_Label, parent.transform);
    }
        
    public GameObject DescriptionLine(GameObject parent, string text)
    {
        // Uses the instance ColorNormal, not the static copy.
        return Label(parent).UIText(text).UIColorText(ColorNormal).UITextWidth(300);
    }
        
    public GameObject Title(GameObject parent)
    {
        // A horizontal rule is added under the parent after the title, but only the title is
        // returned.
        GameObject result = Instantiate(_Title, parent.transform);
        HR(parent);
        return result;
    }
        
    public GameObject ButtonText(GameObject parent)
    {
        return Instantiate(_TextButton, parent.transform);
    }
        
    public GameObject ButtonIcon(GameObject parent)
    {
        return Instantiate(_IconButton, parent.transform);
    }
        
    public GameObject ButtonObjectType(GameObject parent, ObjectType t)
    {
        // Icon and tooltip are passed as delegates, so t's icon and tooltip text are read when the
        // helpers invoke them, not here.
        return ButtonIcon(parent).UIIcon(iconGeneratorFinished, () => t.modelInfo.icon)
            .UITooltip(() => new TooltipInfo(t));
    }
        
    public GameObject LabelIcon(GameObject parent)
    {
        return Instantiate(_IconLabel, parent.transform);
    }
        
    public GameObject ButtonLabelIcon(GameObject parent)
    {
        return Instantiate(_LabelButtonWithIcon, parent.transform);
    }
        
    public GameObject ButtonLabelWithTwoIcons(GameObject parent, UnityAction actionLeft, UnityAction actionRight)
    {
        GameObject go = Instantiate(_LabelButtonWithTwoIcons, parent.transform);

        // Find expects children named ImageLeft and ImageRight; if one is missing, .gameObject on
        // the null result throws.
        GameObject left = go.transform.Find("ImageLeft").gameObject;
        left.UIIcon("Left");
        left.UIAction(actionLeft);
        left.UIColorImage(ColorSelected);
        GameObject right = go.transform.Find("ImageRight").gameObject;
        right.UIIcon("Right");
        right.UIAction(actionRight);
        right.UIColorImage(ColorSelected);

        return go;
    }
}

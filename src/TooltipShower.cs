using System;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

/// <summary>
/// Component that displays a tooltip if the pointer hovers on it
/// Not named TooltipTrigger due to name conflict with unity"s TooltipTrigger
/// </summary>
public class TooltipShower : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public string LocalizationLookupKey;
    public static bool helpTooltipUsed;

    float paddingX = 125;
    float paddingY = 35;

    private Func<TooltipInfo>    infogen;
    private const int    popupmargin = 15; //Creates marging, cuz text doesn"t look cute when
                                            //the popup is too small to take it

    private GameObject   popup;
    private string       label;

    [Inject] private Canvas canvas;
    [Inject] private Localization localization;
    [Inject] private IconParser iconParser;

    /// <summary>
    /// Init may already have set a generator; the inspector key is only a fallback when none was
    /// given.
    /// </summary>
    void Start()
    {
        if (infogen == null && LocalizationLookupKey != null)
            infogen = () => new TooltipInfo(LocalizationLookupKey);;
    }

    public void Init(Func<TooltipInfo> _info, string _label = null)
    {
        infogen = _info;
        label = _label;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        ClosePopup();
    }

    private void OnDisable()
    {
        ClosePopup();
    }

    private void OnDestroy()
    {
        ClosePopup();
    }

    /// <summary>
    /// Shows at most one popup per component at a time; repeated enters while one is open do
    /// nothing.
    /// </summary>
    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        if (popup == null)
        {
            CreatePopup();
        }
    }

    void CreatePopup()
    {
        var info = infogen();
        // A generator may return null to mean no tooltip for the current state.
        if (info == null)
            return;

        if (info.localizationBaseKey != null)
        {
            // The description is looked up under the same key with ".Desc" appended, e.g. "Build"
            // and "Build.Desc".
            info.tooltipTextMain        = localization.Get(info.localizationBaseKey);
            info.tooltipTextAdditional  = new[] { localization.Get(info.localizationBaseKey + ".Desc") };
        }

        //Instantiate popup gameobject into canvas
        GameObject popupOwner = Resources.Load("ui/TooltipPopup") as GameObject;
        popup = Instantiate(popupOwner);

        TextMeshProUGUI TextMain = SetupText(info);
        Vector2 popupposition    = SetupPositionAndSize(TextMain);
        ActivateAndFinalizePopup(canvas, popupposition); //GameObject to display
    }

    private void ActivateAndFinalizePopup(Canvas canvas,Vector2 popupposition)
    {
        popup.SetActive(true);
        // The position is kept in unscaled canvas units and multiplied by scaleFactor only when it
        // is applied to the transform.
        popup.transform.position = popupposition * canvas.scaleFactor;
        // A hack to correct position while changing view
        Observable.TimerFrame(1)
            .Where(_ => popup != null)
            .SubscribeVoid(() => popup.transform.position = popupposition * canvas.scaleFactor);   
        // Records that the tooltip labelled "Help" has been shown at least once; the flag is
        // static, so it covers every instance.
        if (label == "Help")
            helpTooltipUsed = true;
    }

    private Vector2 SetupPositionAndSize(TextMeshProUGUI TextMain)
    {
        //Find position of the canvas to correct the positions
        float  screenWidth = canvas.GetComponent<RectTransform>().rect.width;
        float screenHeight = canvas.GetComponent<RectTransform>().rect.height;

        //Calculate  width, height of popup
        float width        =  popup.GetComponent<RectTransform>().sizeDelta.x + popupmargin;
        // The height follows the text, so SetupText has to run first, while the width keeps the
        // prefab width plus the margin.
        float height       =  TextMain.preferredHeight + popupmargin;

        //Delta is the size of a rectangle hence it also specifies the size of the popup
        popup.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);

        // Parented after sizing with worldPositionStays false, so the popup keeps its local layout
        // instead of its world position.
        popup.transform.SetParent(canvas.transform, false);

        //Position of popup
        Vector2 popupposition = new Vector2(
            Input.mousePosition.x / canvas.scaleFactor,
            Input.mousePosition.y / canvas.scaleFactor);

		// Flips the popup to the side of the cursor nearer the screen centre so it stays on
		// screen. With width 300 and paddingX 125, it sits 275 units right of the cursor on the
		// left half and 275 left of it on the right half.
		if (popupposition.x < screenWidth / 2)
			popupposition.x = popupposition.x + (width / 2 + paddingX);
		else
			popupposition.x = popupposition.x - (width / 2 + paddingX);

		if (popupposition.y < screenHeight / 2)
			popupposition.y = popupposition.y + (height / 2 + paddingY);
		else
			popupposition.y = popupposition.y - (height / 2 + paddingY);

        // end of calculation for popup position
        popup.transform.position = popupposition * canvas.scaleFactor;
        return popupposition;
    }

    private TextMeshProUGUI SetupText(TooltipInfo info)
    {
        //Get Text from button and display on popup
        string text = "" + "<b>" + info.tooltipTextMain + "</b>";

        //Fontsize for subtext
        foreach (string s in info.tooltipTextAdditional)
        {
            // The half-size newline adds a smaller gap between the title and each additional line.
            text += "<size=50%>\n</size>" + iconParser.Parse(s);
        }
		TextMeshProUGUI TextMain = popup.transform.GetComponentInChildren<TextMeshProUGUI>();
        TextMain.text = text;
        return TextMain;
    }

    private void ClosePopup() // closes popup if it is open
    {
        if (popup != null && popup.GetComponent<WelmeraPopup>() != null)
            popup.GetComponent<WelmeraPopup>().Close(); 
        // Cleared even when there is no WelmeraPopup, so the next pointer enter creates a new
        // popup.
        popup = null;
        StopAllCoroutines();
    }
}

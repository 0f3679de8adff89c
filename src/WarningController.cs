/*
 * Shows a food, drink or housing counter in this object's TextMeshPro text and updates it after
 * each Util.EverySecond wait. The text turns colorCritical when the value per non-animal player
 * settler falls below lowRatio. When showchange is on, it also appends the change across the last
 * 60 samples.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UniRx;
using UnityEngine;
using Zenject;

public class WarningController : MonoBehaviour {
    
    public enum WarningMode { Food, Drink, Housing }
    public WarningMode mode;
    public float lowRatio = 1;
    public Color colorNormal = new Color(1f, 0.6f, 0.6f);
    public Color colorCritical = new Color(1f, 0.6f, 0.6f);

    public bool showchange = true;
    private List<int> history = new List<int>();

    [ Inject ] private TagRepo tagRepo;
    [ Inject ] private ReactiveCollection<HouseCC> houseCollection;

    // Use this for initialization
    void Start () {
        StartCoroutine (UpdaterRoutine ());
    }

    private int GetCurrentValue()
    {
        switch(mode)
        {
            case WarningMode.Food:
                return tagRepo.Food.Count();
            case WarningMode.Drink:
                return tagRepo.Drink.Count();
            case WarningMode.Housing: 
                // Housing sums the capacity of all houses rather than counting the houses.
                return houseCollection.Select(hc => hc.type.HousingCapacity).Sum();
        }
        return 0;
    }

    int Settlers()
    {
        return Faction.Player.All.Count();
    }

    private float FulfillmentRatio
    {
        get
        {
            // Divides only by player settlers that are not null and not animals. For example, 8
            // food for 10 settlers gives 0.8, which is below the default lowRatio of 1. With no
            // such settlers the result is infinity or NaN; neither compares below lowRatio, so the
            // normal color shows.
            return (float)GetCurrentValue() / Faction.Player.All.Where(a => a != null && !a.type.Animal).Count();
        }
    }

    Color TextColor()
    {
        return FulfillmentRatio < lowRatio ? colorCritical : colorNormal;
    }

    int Change()
    {
        // Compares against the oldest sample, which exists only once 60 samples are stored. For
        // example, an oldest sample of 12 and a current value of 15 give +3.
        return history.Count < 60 ? 0 : GetCurrentValue() - history[0];
    }

    string ChangeString()
    {
        int change = Change();
        // With showchange off, history never fills, so the change is 0 and the suffix stays empty.
        if (change < 0)    return " (" + change + ")";
        else if(change > 0 )  return " (+" + change + ")";
        else        return showchange ? " (+0)" : string.Empty;
    }
    
    IEnumerator UpdaterRoutine() {
        TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
        while (true)
        {
            int v = GetCurrentValue();
            if (showchange)
            {
                history.Add(v);
            }
            // Trimming after each add keeps at most 60 samples, so the 61st sample pushes out the
            // oldest.
            if (history.Count() > 60)
            {
                history.RemoveAt(0);
            }

            Color c = TextColor();
            if (text.color != c)
            {
                text.color = TextColor();
            }
            text.text = v + ChangeString();
            yield return Util.EverySecond;
        }
    }

}

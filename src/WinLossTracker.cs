/*
 * Builds the objective panel under this component's own GameObject. For each ObjectiveGroup it
 * instantiates the group prefab and fills the children found by name (Help, IntroText, MainText),
 * plus the first RawImage, then attaches an ObjectiveGroupUpdater. It then adds one objective
 * prefab per objective, each with an ObjectiveUpdater. Components are created through the
 * DiContainer so their injected members are filled in. WaveTracker also instantiates
 * prefabObjectiveGroup under this transform.
 */
using UnityEngine;
using System.Linq;
using System;
using Signal;
using TMPro;
using UnityEngine.Events;
using Zenject;
using UnityEngine.UI;
using UniRx;

[Bind(Bind.From.ComponentInHierarchy,
  Bind.As.Single,
  lazy: false)]
public class WinLossTracker : MonoBehaviour
{
    public GameObject prefabObjective;
    public GameObject prefabObjectiveGroup;

    [Zenject.Inject]
    Localization localization;

    [Zenject.Inject]
    WorldController worldController;

    [Zenject.Inject]
    HelpWindowCC helpWindow;

    [Zenject.Inject]
    DiContainer diContainer;

    internal void Clear()
    {
        gameObject.ClearChildren();
    }

    public void CreateUIForObjectiveGroup(ObjectiveGroup og)
    {
        GameObject gogroup = CreateObjectiveGroupGameObject(og);
        CreateUIForObjectives(og, gogroup);

        // The parent panel sizes itself vertically to its content as groups are added.
        gameObject.AddSingleComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        gameObject.AddComponent<FitterRemover>();
    }

    private GameObject CreateObjectiveGroupGameObject(ObjectiveGroup og)
    {
        if (gameObject == null) throw new NullReferenceException("gameObject");
        if (prefabObjectiveGroup == null) throw new NullReferenceException("prefabObjectiveGroup");
        GameObject gogroup = UnityEngine.Object.Instantiate(prefabObjectiveGroup, gameObject.transform);
        if (gogroup == null) throw new NullReferenceException("gogroup");
        SetupHelpButton(og, gogroup);
        SetupIntroText(og, gogroup);
        SetupMainText(og, gogroup);
        SetupIcon(og, gogroup);
        // Runs after the children are set up, and binds the group to an updater created through
        // the container.
        SetupUpdater(og, gogroup);
        gogroup.AddComponent<FitterRemover>();
        return gogroup;
    }

    private void SetupUpdater(ObjectiveGroup og, GameObject gogroup)
    {
        if (diContainer == null) throw new NullReferenceException("diContainer");
        var objectiveGroupUpdater = diContainer.InstantiateComponent<ObjectiveGroupUpdater>(gogroup);
        if (objectiveGroupUpdater == null) throw new NullReferenceException("objectiveGroupUpdater");
        objectiveGroupUpdater.objectiveGroup = og;
    }

    private void SetupMainText(ObjectiveGroup og, GameObject gogroup)
    {
        // Find returns null if the prefab lacks a child named MainText, and the chained
        // GetComponent call would then throw.
        gogroup.transform.Find("MainText").GetComponent<TextMeshProUGUI>().text = localization.Get(og.info.Description);
    }

    private void SetupIcon(ObjectiveGroup og, GameObject gogroup)
    {
        if (og.info.Icon != null)
        {
            // Loads from the Resources path "icons/" plus the name; the cast gives null when the
            // asset is missing or not a texture.
            gogroup.GetComponentInChildren<RawImage>().texture = Resources.Load("icons/" + og.info.Icon) as Texture2D;
        }
    }

    private void SetupIntroText(ObjectiveGroup og, GameObject gogroup)
    {
        // The intro line is hidden when there is no intro text.
        gogroup.transform.Find("IntroText").gameObject.SetActive(og.info.IntroText != null);
        if (og.info.IntroText != null)
        {
            gogroup.transform.Find("IntroText").GetComponent<TextMeshProUGUI>().text = localization.Get(og.info.IntroText);
        }
    }

    private void CreateUIForObjectives(ObjectiveGroup og, GameObject gogroup)
    {
        foreach (var o in og.objectives)
        {
            var go = UnityEngine.Object.Instantiate(prefabObjective, gogroup.transform);
            var objectiveUpdater = diContainer.InstantiateComponent<ObjectiveUpdater>(go);
            objectiveUpdater.objective = o;
        }
    }

    private void SetupHelpButton(ObjectiveGroup og, GameObject gogroup)
    {
        // The button is enabled only for a non-empty help image name. Clicking it opens the help
        // window with that image and its count.
        gogroup.transform.Find("Help").gameObject
                       .UIEnabled(null, () => { return og.info.helpimage != null && og.info.helpimage != string.Empty; })
                       .UISetIdentifier("Help." + og.info.helpimage)
                       .UIAction(() =>
                       {
                           helpWindow.Init(og.info.helpimage, og.info.helpimagecount);
                           helpWindow.ActivatePanel();
                       });
    }
}

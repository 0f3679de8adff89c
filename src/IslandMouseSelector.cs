/*
 * Makes a world-map island object react to the mouse: hovering fills the info panel and turns on a
 * spotlight, and a left click stores the island's map in GlobalInfo. After the click the screen
 * fades out and the main scene loads.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Zenject;

public class IslandMouseSelector : MonoBehaviour
{
    public string MainSceneName = "Scenes/MainScene/MainScene";
    public Light spotlight;
    public bool mouseover;
    public bool clicked;
    public Island island;

    [Inject] GlobalInfo globalInfo;
    [Inject] ZenjectSceneLoader sceneLoader;

    void Update()
    {
        // The raycast is skipped while the pointer is over UI, so the panel and spotlight keep
        // their current state.
        if (EventSystem.current.IsPointerOverGameObject()) return;
        
        if (Camera.main != null)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            bool selectedThis = Physics.RaycastAll(ray, 1000f).Any(hit => hit.collider.gameObject == gameObject);

            // The panel changes only on the frames where hover starts or ends, not on every frame
            // of hovering.
            if (selectedThis && !mouseover)
            {
                FindObjectOfType<WorldMapInfoPanel>().SetIsland(island);
            }

            if (!selectedThis && mouseover)
            {
                FindObjectOfType<WorldMapInfoPanel>().SetIsland(null);
            }

            mouseover = selectedThis;
            spotlight.enabled = mouseover;

            // clicked is never reset, so only one click per object starts a map load and scene
            // change.
            if (mouseover && Input.GetMouseButton(0) && !clicked)
            {
                ProcessClick();
            }
        }
    }

    private void ProcessClick()
    {
        clicked = true;
        Debug.Log("ProcessClick()");

        // The map is built before the fade starts, so it is already in globalInfo when the scene
        // loader hands it to the main scene.
        globalInfo.MapToLoad = island.CreateMap();

        StartCoroutine("FadeOut");
    }

    IEnumerator FadeOut()
    {
        var canvasGroup = FindObjectOfType<CanvasGroup>();
        // Alpha goes up by 0.05 each frame, which takes about twenty frames, and is then set to
        // exactly 1.
        for(float f = 0f;f<1f;f+=0.05f)
        {
            canvasGroup.alpha = f;
            yield return null;
        }
        canvasGroup.alpha = 1f;
        yield return null;
        
        // The chosen island's map travels in globalInfo, bound into the main scene's container.
        sceneLoader.LoadSceneAsync(MainSceneName, LoadSceneMode.Single, container => container.BindInstance(globalInfo));
    }
}

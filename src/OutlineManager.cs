/*
 * Keeps one selection arrow in step with SelectionController. On each SelectionChanged signal it
 * reads the controller's state instead of the signal arguments and creates the arrow on first use.
 * It then parents the arrow to the selected object, or else to the zone of the first selected tile
 * that has one. With neither, it hides the arrow.
 */
using UnityEngine;
using System.Linq;
using Zenject;
using System.Collections.Generic;

[Bind(Bind.From.NewComponentOnNewGameObject, Bind.As.Single, false, null, null, 9)]
public class OutlineManager : MonoBehaviour {

    private GameObject CurrentSelectionArrow;

    [Inject] private SelectionController selectionController;
    [Inject] private ObjectFactory objectFactory;
    [Inject] private ObjectTypeRepo objectTypeRepo;

    [Inject] private Signal.SelectionChanged selectionChanged;

    void Start()
    {
        selectionChanged.Listen(ProcessUpdate);
    }

	void CreateSelectionArrowIfRequired () {
        // Unity's null test is also true for a destroyed object, so the arrow is rebuilt if it was
        // destroyed, for example along with a former parent.
        if (CurrentSelectionArrow == null)
        {
            CurrentSelectionArrow = objectFactory.Create(objectTypeRepo.Get("SelectionArrow"), 1, 1, null, 2);
        }
    }


   

    void ProcessUpdate (GameObject go, IEnumerable<Tile> tiles, IEnumerable<ActorCC> actors) {

        CreateSelectionArrowIfRequired();

        if (selectionController.SelectedObject != null) 
        {
            PlaceSelectionMarker(selectionController.SelectedObject);
        }
      
        else if (selectionController.SelectedTiles.Count > 0)
        {
            var t = selectionController.SelectedTiles.FirstOrDefault( tt => tt.zone != null );
            if ( t != null )
            {
                PlaceSelectionMarker(t.zone.gameObject.transform, t.zone.GetCenter(true));
            }
            else
            {
                CurrentSelectionArrow.SetActive(false);
            }
        }
        else
        {
            CurrentSelectionArrow.SetActive(false);
        }
    }

    void PlaceSelectionMarker (GameObject go) {
        float height = 0;

        // Only objects found in MetaRepository.Dict get their model height; others get the arrow
        // at their origin.
        if (MetaRepository.Dict.ContainsKey(go))
        {
            height = go.GetObjectType().modelInfo.Height;
        }

        PlaceSelectionMarker(go.transform, Vector3.zero, height);
    }

    void PlaceSelectionMarker(Transform parent, Vector3 position, float height = 1) {
        CurrentSelectionArrow.SetActive(true);
        // With worldPositionStays false, the scale and position below are local to the new parent;
        // a position (2,0,3) with the default height 1 becomes local (2,1,3).
        CurrentSelectionArrow.transform.SetParent(parent, false);
        CurrentSelectionArrow.transform.localScale = Vector3.one;
        CurrentSelectionArrow.transform.localPosition = position + Vector3.up * height;
    }

}

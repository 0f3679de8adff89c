/*
 * Turns mouse input into camera movement and selections once the world has finished loading. Each
 * frame it passes the cursor's position as a fraction of the canvas to CameraTarget and the scroll
 * wheel to CameraController. Unless the pointer is over UI, it then refreshes the cursor, hovered
 * tile and hovered object through the frustum converter. A left release selects only if the press
 * also started outside UI, choosing area, object or tile selection in SelectionController; right
 * releases go to ClickProcessor.
 */
using UnityEngine;
using Zenject;
using UnityEngine.EventSystems;
using System.Linq;

[Bind(Bind.From.PrefabInstance, Bind.As.Single, true, "ui/MouseController")]
public class MouseController : MonoBehaviour
{

    [Inject] private SelectionController selectionController;
    [Inject] private WorldController worldController;
    [Inject] private ClickProcessor clickProcessor;
    [Inject] private CameraController cameraController;
    [Inject] private CameraTarget cameraTarget;
    [Inject] private CameraFrustumToWorldConverter frustumToWorldConverter;
    [Inject] private DragProcessor dragProcessor;


    private GameObject hoverobject;
    private Tile hovertile;

    public static Vector3 screencenterposition;
    public static Vector3 cursorpos;
    public Rect hoverRect;

    public static bool ignorenextclick;
    public static bool mousearmed = false;

    private Canvas canvas;

    /// <summary>
    /// Counts accepted left clicks; on zone tiles its parity alternates between selecting the
    /// object and the tile.
    /// </summary>
    private int clickcount = 0;



    void Start()
    {
        canvas = GameObject.Find("Canvas")?.GetComponent<Canvas>();
    }

    void Update()
    {
        if (!worldController.IsFinished)
        {
            return;
        }
        processMouseBorderScroll();

        processMouseWheel();

        // Scroll and zoom above still run over UI; releasing here disarms, so a press that started
        // in the world and ends on a panel selects nothing.
        if (EventSystem.current.IsPointerOverGameObject())
        {
            if (Input.GetMouseButtonUp(0))
            {
                mousearmed = false;
            }
            return;
        }

        frustumToWorldConverter.ConvertMouseToPlaneposition(ref cursorpos, ref screencenterposition, ref hovertile);

        frustumToWorldConverter.CheckForHitObjects(clickcount, ref hoverobject);

        if (Input.GetMouseButtonUp(0) && mousearmed)
        {
            clickcount++;

            mousearmed = false;

            if (dragProcessor.IsSelecting(cursorpos))
            {
                // hoverRect still holds what DragProcessor wrote in the previous frame, because
                // Process runs at the end of Update.
                selectionController.SelectArea(hoverRect);
            }

            // select cliff object even though in same tile as floor
            else if (hovertile != null && hovertile.zone != null)
            {
                // Example: the first click makes clickcount 1 and selects the tile, the next makes
                // it 2 and selects the hovered object, so repeated clicks toggle between them.
                if ( clickcount%2 ==0 && hoverobject != null )
                {
                    selectionController.SelectObject(hoverobject);
                }
                else
                {
                    selectionController.SelectTile(hovertile);
                }
            }
            else if (hoverobject != null)
            {
                selectionController.SelectObject(hoverobject);
            }
            else
            {
                // hovertile may be null here; SelectTile then clears the selection.
                selectionController.SelectTile(hovertile);
            }
        }

        // Skipped while a camera drag is in progress, so releasing the right button after dragging
        // is not treated as a right click.
        if (Input.GetMouseButtonUp(1) && !dragProcessor.cameradraggingInProgress )
        {
            clickProcessor.ProcessRightClick(hoverobject, hovertile);
        }

        if (Input.GetMouseButtonDown(0))
        {
            // Only presses outside UI can arm, since the UI branch returned earlier in the frame.
            mousearmed = true;
        }

        if (!Input.GetMouseButtonUp(0))
        {
            ignorenextclick = false;
        }

        dragProcessor.Process(ref cursorpos, ref hoverRect, ref hovertile);
    }


    private void processMouseBorderScroll()
    {
        if ( canvas != null )
        {
            float cwidth = this.canvas.GetComponent<RectTransform>().rect.width;
            float cheight = this.canvas.GetComponent<RectTransform>().rect.height;
            // Pixels divided by scaleFactor give canvas units, and dividing by the canvas size
            // gives a fraction: on a 960-unit-wide canvas at scale 2, mouse x 1920 gives
            // 1920/2/960 = 1.
            Vector2 mousediff = new Vector2(Input.mousePosition.x / canvas.scaleFactor / cwidth, Input.mousePosition.y / canvas.scaleFactor / cheight);
            cameraTarget.ProcessMouseMove(mousediff.x, mousediff.y);
        }
    }

    private void processMouseWheel()
    {
        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            // The axis value is negated: axis 0.1 with an increment of 10 passes -1 to AddZoom.
            cameraController.AddZoom(-cameraController.mousewheelZoomIncrement * Input.GetAxis("Mouse ScrollWheel"));
        }
    }
}

/*
 * Renders 128-pixel icons for object types. Each queued voxel template is instantiated away from
 * the scene and scaled to fit, then the camera is enabled for one frame and the result is read
 * back in OnPostRender. Jobs come from Initialize, which queues every prefab of the types that
 * need icons, and from QueueJob. Update runs one job at a time and prefers the main queue over the
 * idle queue. Once Initialize has run and nothing is pending, Update fires the finished signal and
 * destroys the generator. Start prepares the render texture and camera and freezes the day-night
 * cycle at a fixed time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

[Bind(Bind.From.PrefabInstance, Bind.As.Single, false, "iconGenerator/iconGenerator")]
public class InGameIconGenerator : MonoBehaviour
{
    [Inject] DayNight daynight;
    [Inject] ObjectTypeRepo objectTypeRepo;
    [Inject] VoxelModel voxTemplateApplier;
    [Inject] PathLibrary pathLibrary;

    [Inject] Signal.IconGeneratorFinished generatorFinished;
    [Inject] Signal.LoadingPhaseChanged loadingPhaseChanged;
    [Inject] PlayerSettings settings;

    const int size = 128;

    bool initialised;
    /// <summary>
    /// Jobs are taken first-in first-out; templatesToDoWhenIdle is read only when this list is
    /// empty.
    /// </summary>
    List<IconQueueItem> templatesToDo = new List<IconQueueItem>();
    List<IconQueueItem> templatesToDoWhenIdle = new List<IconQueueItem>();

    private RenderTexture renderTexture;
    GameObject currentobject;
    Camera iconCamera;

    /// <summary>
    /// Non-null while a render is pending; this stops Update from starting another job until
    /// OnPostRender clears it.
    /// </summary>
    IconQueueItem currentToDo;

    class IconQueueItem {
        public VoxTemplate template;
        public ObjectType type;
    }

    /// <summary>
    /// Skips the job if the same type is already waiting in templatesToDo. Otherwise it queues the
    /// type's PrefabFull template.
    /// </summary>
    public void QueueJob(ObjectType type)
    {
        foreach(var job in templatesToDo)
        {
            if (job.type == type)
                return;
        }

        templatesToDo.Add(new IconQueueItem()
        {
            type = type,
            template = type.modelInfo.PrefabFull
        });
    }

    /// <summary>
    /// Duplicates are checked by template rather than by type, so one type can queue several
    /// different templates.
    /// </summary>
    public void QueueJob(ObjectType type, VoxTemplate template)
    {
        foreach (var job in templatesToDo)
        {
            if (job.template == template)
                return;
        }

        templatesToDo.Add(new IconQueueItem()
        {
            type = type,
            template = template
        });
    }

    void Start()
    { 
        renderTexture = new RenderTexture(size, size, 24, RenderTextureFormat.ARGB32);
        renderTexture.antiAliasing = 4;
        renderTexture.autoGenerateMips = true;
        renderTexture.useMipMap = true;
        renderTexture.filterMode = FilterMode.Bilinear;

        iconCamera = gameObject.GetComponent<Camera>();
        iconCamera.aspect = 1;
        iconCamera.targetTexture = renderTexture;
        iconCamera.enabled = false;

        daynight.adjustday = false;
        daynight.time = 0.3f;
    }

    void Update()
    {
        if(templatesToDo.Count() > 0 && currentToDo == null) {
            currentToDo = templatesToDo[0];
            templatesToDo.RemoveAt(0);
            Execute();
        } else if (templatesToDoWhenIdle.Count() > 0 && currentToDo == null) {
            currentToDo = templatesToDoWhenIdle[0];
            templatesToDoWhenIdle.RemoveAt(0);
            Execute();
        } else if(currentToDo == null && initialised) {
            generatorFinished.Fire();
            Destroy(gameObject);
        }
    }

    public void Initialize()
    {
        foreach (var ty in objectTypeRepo.AllWhichNeedIcons) {
            foreach (var template in ty.modelInfo.Prefabs)
                templatesToDo.Add(new IconQueueItem() { type = ty, template = template.Last() });
        }

        Debug.Log($"Generating Icons for {objectTypeRepo.AllWhichNeedIcons.Select(t => t.name).Cat(",")}");

        initialised = true;
    }

    void Execute()
    {
        if (currentobject != null)
            Destroy(currentobject);

        
        // The previous model is destroyed first, so only one object is in front of the camera.
        currentobject = voxTemplateApplier.Instantiate(currentToDo.template);
        currentobject.transform.localPosition = new Vector3(-100, 0, -100);
        currentobject.transform.localRotation = Quaternion.Euler(0, 90, 0);
        var bounds = currentobject.GetComponent<MeshRenderer>().bounds;
        // Size is the largest half-extent, with height weighted by 0.65 and a floor of 0.3. The
        // scale is then 1 / size^0.9. For example, extents (0.5, 1, 0.5) give size max(0.5, 0.65,
        // 0.5, 0.3) = 0.65, and the scale is about 1 / 0.679 ≈ 1.47. This local size hides the
        // class constant.
        float size = Mathf.Max(bounds.extents.x, bounds.extents.y * 0.65f, bounds.extents.z, 0.3f);
        float xx = 1 / Mathf.Pow(size, 0.9f);

        currentobject.transform.localScale = Vector3.one * xx;
        // The camera renders this frame; OnPostRender then reads the pixels and disables the
        // camera again.
        iconCamera.enabled = true;
    }

    void OnPostRender()
    {
        if (currentToDo != null)
        {
            // ReadPixels copies from the active render texture, so that texture must be made
            // active first.
            RenderTexture.active = renderTexture;
            Texture2D tex = new Texture2D(InGameIconGenerator.size, InGameIconGenerator.size, TextureFormat.ARGB32, true);
            tex.filterMode = FilterMode.Trilinear;
            tex.ReadPixels(new Rect(0, 0, InGameIconGenerator.size, InGameIconGenerator.size), 0, 0);
            // Apply(true) uploads the pixels and rebuilds the mipmaps.
            tex.Apply(true);
            // A job without a type is still rendered, but its texture is not stored; the camera is
            // still disabled and the job cleared.
            if (currentToDo.type != null) {
                currentToDo.type.modelInfo.icon = tex;
                currentToDo.type.modelInfo.greyIcon = Util.ToGrey(tex, 0.4f);
                currentToDo.template.icon = tex;
                ExportImage(currentToDo.type.name, tex);
            }

            iconCamera.enabled = false;
            currentToDo = null;
        }
    }

    /// <summary>
    /// In debug mode every icon is also written to IconFileBase/name.png.
    /// </summary>
    void ExportImage(string name, Texture2D texture)
    {
        if (settings.Debug)
        {
            // CreateDirectory does nothing when the folder already exists, so it is safe to call
            // before every write.
            System.IO.Directory.CreateDirectory(pathLibrary.IconFileBase);
            System.IO.File.WriteAllBytes(System.IO.Path.Combine(pathLibrary.IconFileBase, name + ".png"), texture.EncodeToPNG());
        }
    }
}

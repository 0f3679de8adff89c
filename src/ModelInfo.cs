using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Zenject;

/// <summary>
/// Contains information about the model (was rename because it no longer just contains information on the prefab creation)
/// </summary>
public class ModelInfo : ComponentInfo
{
  
  [Inject] private Zenject.Lazy<ObjectTypeRepo> objectTypeRepo;
  [Inject] private DiContainer diContainer;
  /// <summary>
  /// Return the full prefab for the object (max buildframes)
  /// </summary>
  public VoxTemplate PrefabFull { get { return Prefabs[0][Mathf.Min(Prefabs[0].Length - 1, Mathf.Max(0, BuildFrames - 1))]; } }

  /// <summary>
  /// Colour is sampled from the first texture pixel of the first frame.
  /// </summary>
  public Color ObjectColor { get { return Prefabs[0][0].texture.GetPixel(0, 0); } }
  private List<VoxTemplate[]> _prefabs;

  public List<VoxTemplate[]> Prefabs
  {
    get
    {
      // Prefabs are built on first access; a failed build returns null again and retries on the
      // next access.
      if (_prefabs == null) CreatePrefabs();
      return _prefabs;
    }
  }

  public float ScaleX = 1;
  public float ScaleY = 1;
  public float ScaleZ = 1;

  public float AnimationSpeed = 1;
  public float Height = 1;
  public float Alpha = 1; //For prebuilt objects (like wall, which are both the model in editor, as well as the builder/foundation)
  public float HeightOverride = -1;
  public int AnimationFrames = 1;
  public int BuildFrames;
  public int ModelVariations;
  public int Resolution = 12;
  /// <summary>
  /// I seem to have chosen to tie the creation of prefabs to the model info container, which might be OK if we're very consistent in how we treat all prefabs.
  /// </summary>

  public bool TopLayerOnly;

  public bool DestroyAfterAnimationCycle;
  public bool ShowIndicationArrow;

  public bool AnimationAutoStart;
  public bool AnimationAutoSync;

  public bool DoNotSpawn;

  /// <summary>
  /// String of extents, e.g. 0,0,-1,0,0,0,0,0 for north overhang (x=0:z=-1)
  /// </summary>
  public string Overhang;

  public Vector3 BoundingBoxExtent = Vector3.zero;

  public GameObject[] SpecialPrefabs = new GameObject[0];

  public Texture2D icon;
  public Texture2D greyIcon;
  
  /// <summary>
  /// Stack of color modifiers.
  /// </summary>
  public string ModifierStack;

  public string CustomMaterial;



  //Light: in range 2 / bounce intensity 1 / colour white  / halo
  public float SpecialHeight;

  public Color SpecialLightColor = new Color(0,0,0,0);
  public float SpecialLightRange;
  public float SpecialLightIntensity;
  public float SpecialLightFlicker;


  public List<VoxTemplate[]> CreatePrefabs()
  {

    // Injection is done here because the reflection reader creates infos before their own fields
    // are filled.
    this.Inject();

    _prefabs = new List<VoxTemplate[]>();
      // Zero variations means one file with no suffix; negative values also give no suffix but no
      // iterations.
      int total = (ModelVariations==0)?1:ModelVariations;
      for (int var = 0; var < total; var++)
      {
          //ModelVariations can be -1, so the next three statements protect each other
          string iteratorname = (ModelVariations > 0) ? (var+1).ToString() : "";
          // With 3 variations the files are base1.vox, base2.vox and base3.vox.
          string fn = objectTypeRepo.Value.Get(name).basefilename + iteratorname + ".vox";
          if (File.Exists(fn)) {
            VoxImporter importer = diContainer.Instantiate<VoxImporter>();
            importer.Init(fn, name, Resolution, TopLayerOnly);
            VoxTemplate[] gos = importer.Import();
            if (gos == null) Debug.LogError(string.Format("Error loading voxel model for {0}", fn));
            // A failed import still adds a null entry, keeping indices aligned with variation
            // numbers.
            _prefabs.Add(gos);
          }
          else {
            Debug.LogWarning("Prefab not found: " + fn);
            // One missing file discards every variation, leaving the cached prefabs set but
            // Prefabs returning null.
            return null; //shorten this; if one variation cannot be loaded, skip the whole thing!
          }
        }

    return _prefabs;
  }
}

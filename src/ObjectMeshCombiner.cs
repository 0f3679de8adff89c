/*
 * Merges this object's child meshes into fewer static batch objects grouped by proximity, then
 * removes the original children and this component. ExecuteCombine gets groups from
 * GetGroupedMeshes, builds one combined mesh per group with the type's custom or shared material,
 * and tags obstacle batches for the nav mesh. It yields every fifth batch to spread work over
 * frames.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

public class ObjectMeshCombiner : MonoBehaviour
{
	const int MaxGroupDistance = 2;
	[Inject] ObjectMaterialCombiner objectMaterialCombiner;
	[Inject] ObjectTypeRepo objectTypeRepo;
	[Inject] ObjectDestroyer objectDestroyer;
	[Inject] TileFactoryFromMapGeneration tileFactory;

	private CombineInstance ToCombineInstance(MeshFilter mf)
	{
		return new CombineInstance
		{
			mesh = mf.sharedMesh,
			transform = mf.transform.localToWorldMatrix
		};
	}

	public void BeginCombinationProcess()
	{
		StartCoroutine(ExecuteCombine());
	}

	/// <summary>
	/// Static, so the every-fifth-batch yield counts batches across all combiners, not per object.
	/// </summary>
	static int processCounter;
	public IEnumerator ExecuteCombine()
	{
		List<MeshFilter[]> MeshFilters = GetGroupedMeshes();
		yield return null;

		// The object type is looked up by this GameObject's name.
		var type = objectTypeRepo.Get(gameObject.name);
		List<GameObject> oldmodels = new List<GameObject>();
		// Children are collected before batches are created, so the new batch objects are not
		// destroyed below.
		foreach (Transform c in gameObject.transform)
		{
			oldmodels.Add(c.gameObject);
		}
		Debug.Log(string.Format("Combining {0} into {1} submeshes", type.name, MeshFilters.Count()));
		int i = 0;
		foreach (var batch in MeshFilters)
		{
			GameObject go = new GameObject("Batch " + (i++));
			go.SetParent(gameObject, true);
			MeshFilter mf = go.AddComponent<MeshFilter>();
			mf.mesh = new Mesh();
			var combine = batch.Select(ToCombineInstance).ToArray();
			mf.mesh.CombineMeshes(combine);
			MeshRenderer mr = go.AddComponent<MeshRenderer>();
			
			if(type.modelInfo.CustomMaterial != null && type.modelInfo.CustomMaterial != string.Empty)
			{
				mr.material = Resources.Load<Material>(type.modelInfo.CustomMaterial);
			}else mr.material = objectMaterialCombiner.GetMaterial();
			go.isStatic = true;
			if (type.IsObstacle)
			{
				go.AddComponent<NavMeshSourceTag>();
			}
			processCounter++;
			if(processCounter%5 == 0)yield return null;
		}
		foreach (var mm in oldmodels)
		{
			// Objects registered in MetaRepository go through ObjectDestroyer; others use Unity's
			// Destroy.
			if (MetaRepository.Dict.ContainsKey(mm))
				objectDestroyer.Destroy(mm);
			else
				Destroy(mm);
		}
		Destroy(this);
	}

	private List<MeshFilter[]> GetGroupedMeshes()
	{
		// Squared distances avoid square roots: MaxGroupDistance 2 gives a threshold of 4, so
		// meshes under 2 units from the seed join its batch.
		var maxdist2 = MaxGroupDistance * MaxGroupDistance;
		var allMeshes = GetComponentsInChildren<MeshFilter>().ToList();
		List<MeshFilter[]> combineBatches = new List<MeshFilter[]>();
		while (allMeshes.Count() > 0)
		{
			MeshFilter start = allMeshes.First();
			// Grouping is measured only from the seed: with the seed at 0, a mesh at 1.9 joins but
			// one at 3.5 does not, though it is 1.6 from the mesh at 1.9.
			MeshFilter[] batch = allMeshes.Where(m => (m.transform.position - start.transform.position).sqrMagnitude < maxdist2)
				.OrderBy(m => (m.transform.position - start.transform.position).sqrMagnitude)
				.ToArray();
			// The seed is at distance zero from itself, so each batch holds at least one mesh.
			combineBatches.Add(batch);
			allMeshes.RemoveAll(batch);
		}

		return combineBatches;
	}
}

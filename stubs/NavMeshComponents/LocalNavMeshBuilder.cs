// Stand-in for NavMeshComponents' LocalNavMeshBuilder (the project's modified copy): registers its m_Size box around its transform as the walkable area.
using UnityEngine;
using UnityEngine.AI;

public class LocalNavMeshBuilder : MonoBehaviour
{
    public Vector3 m_Size = new Vector3(80.0f, 20.0f, 80.0f);

    // Builds synchronously: the area is usable as soon as this returns.
    public void Init() => UpdateNavMesh();
    public void UpdateNavMesh() => NavMesh.SetArea(this, transform.position, m_Size);
    void OnDestroy() => NavMesh.RemoveArea(this);
}

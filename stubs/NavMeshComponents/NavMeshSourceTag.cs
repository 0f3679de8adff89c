// Stand-in for NavMeshComponents' NavMeshSourceTag: a plain marker component on obstacle objects.
using UnityEngine;

public class NavMeshSourceTag : MonoBehaviour { }

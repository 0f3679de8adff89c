/*
 * An empty MonoBehaviour that its Bind attribute creates once, as a component on a new GameObject.
 */
using UnityEngine;

[Bind(Bind.From.NewComponentOnNewGameObject, Bind.As.Single, false, null, null, Bind.SceneMain)]
public class RepositoryWatchdog : MonoBehaviour
{
}

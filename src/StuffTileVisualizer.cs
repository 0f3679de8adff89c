using Encore.Tools;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Helper MonoBehaviour that visualizes tile and item content with gizmos.
/// </summary>
[Bind(Bind.From.NewComponentOnNewGameObject, Bind.As.Single, false, null, null, Bind.SceneMain)]
public class StuffTileVisualizer : MonoBehaviour
{
    public bool ItemsOnTile;
    public bool StuffOnTile;
    public bool Reservation;

    [Inject] TileManager tileManager;
}

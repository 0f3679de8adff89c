using Encore.Tools;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Helper MonoBehaviour that visualizes which tracks are claimed by a train Task
/// by drawing a cube over them.
/// </summary>
[Bind(Bind.From.NewComponentOnNewGameObject, Bind.As.Single, false, null, null, Bind.SceneMain)]
public class TrackReservationVisualizer : MonoBehaviour
{
    [Inject] ReactiveCollection<TrackCC> tracks;

    void OnDrawGizmos()
    {
        // Only tracks with a train on them get a cube, in one colour, so this shows occupied
        // tracks, not which task holds them.
        foreach (var trackcc in tracks.Where(t => t.trainOnTrack != null))
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawCube(trackcc.transform.position + Vector3.up*0.25f, new Vector3(0.3f, 0.3f, 0.3f));
        }
    }
}

/*
 * Check calls CheckForNull, in order, on the static MetaRepository and ReservedResources and then
 * on the injected tag repository and zone manager.
 */
using JetBrains.Annotations;
using Zenject;

[Bind(Bind.From.New, Bind.As.Single)]
public class RepositoryChecker
{
    [Inject] [UsedImplicitly] private TagRepo tagRepo;
    [Inject] [UsedImplicitly] private TileManager tileManager;
    [Inject] [UsedImplicitly] private ZoneManager zoneManager;

    public RepositoryChecker()
    {
    }

    public void Check()
    {
        MetaRepository.CheckForNull();
        ReservedResources.CheckForNull();
        tagRepo.CheckForNull();
        zoneManager.CheckForNull();
    }
}

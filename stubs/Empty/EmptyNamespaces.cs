// Stand-in for libraries whose namespaces the code imports but never uses: one internal placeholder each, so `using` resolves.
namespace Vexe.Runtime.Extensions { internal static class Placeholder { } }
namespace Encore.Tools { internal static class Placeholder { } }
namespace Voxels { internal static class Placeholder { } }
namespace IngameDebugConsole { internal static class Placeholder { } }
namespace NavMeshPlus.Components { internal static class Placeholder { } }
namespace SRF.Service { internal static class Placeholder { } }

// Stand-in for namespaces the game only names in `using` (engine UI/rendering/post-processing, UMA, PoolManager, Photon): empty but present.
namespace UnityEngine.UI { internal class UiNamespace { } }

namespace UnityEngine.Rendering { internal class RenderingNamespace { } }

namespace UnityEngine.PostProcessing { internal class PostProcessingNamespace { } }

namespace UMA { internal class UmaNamespace { } }

namespace PathologicalGames { internal class PathologicalGamesNamespace { } }

namespace Photon { internal class PhotonNamespace { } }

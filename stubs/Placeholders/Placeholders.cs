// Stand-ins for libraries the scripts only import and never call: Doozy UI, DOTween, SRF and
// SRDebugger. A namespace needs one type to exist in a compiled library; these hold nothing.
namespace Doozy.Engine { internal static class Placeholder { } }
namespace Doozy.Engine.UI { internal static class Placeholder { } }
namespace DG.Tweening { internal static class Placeholder { } }
namespace SRF { internal static class Placeholder { } }
namespace SRF.Logging { internal static class Placeholder { } }
namespace SRDebugger.Services { internal static class Placeholder { } }

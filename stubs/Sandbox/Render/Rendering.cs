// Stand-in for the engine's render-pipeline namespace; none of its types is needed here.
namespace Sandbox.Rendering;

internal static class RenderingNamespace { }

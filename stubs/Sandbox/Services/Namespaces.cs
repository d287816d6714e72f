// Stand-in for engine namespaces the game imports but takes no type from (diagnostics, resource helpers).
namespace Sandbox.Diagnostics
{
	internal static class DiagnosticsNamespace { }
}

namespace Sandbox.Resources
{
	internal static class ResourcesNamespace { }
}

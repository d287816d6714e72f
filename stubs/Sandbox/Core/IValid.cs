// Stand-in for the engine's IValid interface and its null-safe IsValid() extension.
namespace Sandbox;

public interface IValid
{
	bool IsValid { get; }
}

public static class IValidExtensions
{
	/// <summary>False for null or for an object that has been destroyed.</summary>
	public static bool IsValid( this IValid obj ) => obj is not null && obj.IsValid;
}

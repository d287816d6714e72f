// Stand-in for the engine's file system: the mounted files are those under the output's Assets folder.
using System.IO;
using System.Text.Json;

namespace Sandbox;

public static class FileSystem
{
	public static BaseFileSystem Mounted { get; } = new();
}

public class BaseFileSystem
{
	internal BaseFileSystem() { }

	/// <summary>The file's JSON as T, or default when there is no such file.</summary>
	public T ReadJson<T>( string path )
	{
		var file = Path.Combine( ResourceLibrary.Root, path );
		return File.Exists( file ) ? JsonSerializer.Deserialize<T>( File.ReadAllText( file ) ) : default;
	}
}

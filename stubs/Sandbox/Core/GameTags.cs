// Stand-in for the engine's GameObject tag set (tags of ancestors count as the object's own).
namespace Sandbox;

public sealed class GameTags
{
	readonly GameObject go;
	readonly HashSet<string> tags = new( StringComparer.OrdinalIgnoreCase );
	internal GameTags( GameObject go ) => this.go = go;

	public bool Has( string tag ) => tags.Contains( tag ) || (go.Parent?.Tags.Has( tag ) ?? false);
	public void Add( string tag ) => tags.Add( tag );
	public void Remove( string tag ) => tags.Remove( tag );
	internal void CopyFrom( GameTags other ) => tags.UnionWith( other.tags );
}

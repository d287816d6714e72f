// Stand-in for the engine's resource types; sounds, textures, models, scenes and prefabs are placeholders holding a path.
namespace Sandbox;

public abstract class Resource : IValid
{
	/// <summary>The file name without extension.</summary>
	public string ResourceName { get; internal set; }

	/// <summary>The path relative to the Assets folder, with forward slashes.</summary>
	public string ResourcePath { get; internal set; }

	public virtual bool IsValid => true;

	public static Bitmap CreateSimpleAssetTypeIcon( string icon, int width, int height ) => new( width, height );

	public override string ToString() => ResourcePath ?? GetType().Name;

	internal static T Placeholder<T>( string path ) where T : Resource, new() => (T)Placeholder( typeof( T ), path );

	internal static Resource Placeholder( Type type, string path )
	{
		var r = (Resource)Activator.CreateInstance( type );
		r.ResourcePath = path;
		r.ResourceName = System.IO.Path.GetFileNameWithoutExtension( path );
		if ( r is Model m ) m.Name = path;
		return r;
	}
}

public abstract class GameResource : Resource
{
	protected virtual Bitmap CreateAssetTypeIcon( int width, int height ) => null;
}

public class SoundEvent : Resource { }
public class Texture : Resource { }
public class SceneFile : Resource { }
public class PrefabFile : Resource { }

public class Model : Resource
{
	public string Name { get; internal set; }
}

public class Bitmap
{
	public int Width { get; }
	public int Height { get; }

	public Bitmap( int width, int height ) { Width = width; Height = height; }
}

/// <summary>Marks a GameResource class as an asset type stored in files with this extension.</summary>
[AttributeUsage( AttributeTargets.Class )]
public class AssetTypeAttribute : Attribute
{
	public string Name { get; set; }
	public string Extension { get; set; }
}

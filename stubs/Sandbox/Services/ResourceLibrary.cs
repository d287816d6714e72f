// Stand-in for the engine's resource library: JSON assets under the output's Assets folder.
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Sandbox;

/// <summary>
/// Loads every file under the output's Assets folders whose extension belongs to a GameResource class ([AssetType]) as JSON,
/// matching property names case-insensitively. A property typed as a resource is given as a path
/// (another asset, or a placeholder for sounds, textures, models, scenes and prefab files); a GameObject
/// property is given as a prefab path. Other paths asked for by a placeholder type give a placeholder.
/// </summary>
public static class ResourceLibrary
{
	static readonly Dictionary<string, Resource> resources = new( StringComparer.OrdinalIgnoreCase );
	static readonly HashSet<string> loadedExtensions = new( StringComparer.OrdinalIgnoreCase );
	static int assemblyCount;

	internal static readonly string Root = Path.Combine( AppContext.BaseDirectory, "Assets" );

	static readonly JsonSerializerOptions json = new()
	{
		PropertyNameCaseInsensitive = true,
		ReadCommentHandling = JsonCommentHandling.Skip,
		AllowTrailingCommas = true,
		NumberHandling = JsonNumberHandling.AllowReadingFromString,
		Converters = { new JsonStringEnumConverter() },
	};

	public static T Get<T>( string path ) where T : Resource
	{
		lock ( resources )
		{
			Load();
			path = Normalize( path );
			if ( string.IsNullOrEmpty( path ) ) return null;
			if ( resources.TryGetValue( path, out var r ) ) return r as T;
			return (T)Placeholder( typeof( T ), path );
		}
	}

	public static IEnumerable<T> GetAll<T>() where T : Resource
	{
		lock ( resources )
		{
			Load();
			return resources.Values.OfType<T>().OrderBy( x => x.ResourcePath, StringComparer.OrdinalIgnoreCase ).ToList();
		}
	}

	static Resource Placeholder( Type type, string path )
	{
		if ( type.IsAbstract || typeof( GameResource ).IsAssignableFrom( type ) ) return null;
		return resources[path] = Resource.Placeholder( type, path );
	}

	static string Normalize( string path ) => path?.Replace( '\\', '/' ).TrimStart( '/' );

	/// <summary>Runs again whenever more assemblies are loaded, picking up asset types they declare.</summary>
	static void Load()
	{
		var assemblies = AppDomain.CurrentDomain.GetAssemblies();
		if ( assemblies.Length == assemblyCount ) return;
		assemblyCount = assemblies.Length;

		var types = new Dictionary<string, Type>( StringComparer.OrdinalIgnoreCase );
		foreach ( var t in TypeScan.All( assemblies ) )
		{
			if ( t.IsAbstract || !t.IsSubclassOf( typeof( GameResource ) ) ) continue;
			var ext = t.GetCustomAttribute<AssetTypeAttribute>()?.Extension?.TrimStart( '.' );
			if ( !string.IsNullOrEmpty( ext ) && loadedExtensions.Add( ext ) ) types[ext] = t;
		}

		if ( types.Count == 0 ) return;

		// The output's Assets folder, and those one level down (a part's own Assets kept under its folder name).
		var roots = Directory.GetDirectories( AppContext.BaseDirectory ).SelectMany( d => Directory.GetDirectories( d, "Assets" ) )
			.Prepend( Root ).Where( Directory.Exists );

		var files = new List<(GameResource, string)>();
		foreach ( var root in roots )
		foreach ( var file in Directory.EnumerateFiles( root, "*", SearchOption.AllDirectories ) )
		{
			if ( !types.TryGetValue( Path.GetExtension( file ).TrimStart( '.' ), out var type ) ) continue;
			var res = (GameResource)Activator.CreateInstance( type );
			res.ResourcePath = Normalize( Path.GetRelativePath( root, file ) );
			res.ResourceName = Path.GetFileNameWithoutExtension( file );
			resources[res.ResourcePath] = res;
			files.Add( (res, file) );
		}

		// Filled after all are registered, so assets can name each other.
		foreach ( var (res, file) in files )
		{
			try
			{
				using var doc = JsonDocument.Parse( File.ReadAllText( file ), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true } );
				foreach ( var p in doc.RootElement.EnumerateObject() )
				{
					var prop = res.GetType().GetProperty( p.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase );
					if ( prop is null || !prop.CanWrite ) continue;
					prop.SetValue( res, Convert( p.Value, prop.PropertyType ) );
				}
			}
			catch ( Exception e )
			{
				Log.Warning( $"Could not load {res.ResourcePath}: {e.Message}" );
			}
		}
	}

	static object Convert( JsonElement value, Type type )
	{
		if ( value.ValueKind == JsonValueKind.Null ) return null;

		if ( typeof( Resource ).IsAssignableFrom( type ) )
		{
			var path = Normalize( value.GetString() );
			if ( string.IsNullOrEmpty( path ) ) return null;
			if ( resources.TryGetValue( path, out var r ) && type.IsInstanceOfType( r ) ) return r;
			return Placeholder( type, path );
		}

		if ( type == typeof( GameObject ) )
		{
			var path = Normalize( value.GetString() );
			return string.IsNullOrEmpty( path ) ? null : EngineHost.Prefab( path );
		}

		if ( value.ValueKind == JsonValueKind.Array && type.IsGenericType && type.GetGenericTypeDefinition() == typeof( List<> ) )
		{
			var list = (System.Collections.IList)Activator.CreateInstance( type );
			foreach ( var item in value.EnumerateArray() )
				list.Add( Convert( item, type.GetGenericArguments()[0] ) );
			return list;
		}

		return value.Deserialize( type, json );
	}
}

/// <summary>Types of the loaded assemblies, leaving out the runtime's and the test framework's own.</summary>
internal static class TypeScan
{
	public static IEnumerable<Type> All( IEnumerable<Assembly> assemblies )
	{
		foreach ( var a in assemblies )
		{
			var name = a.GetName().Name ?? "";
			if ( a.IsDynamic || name.StartsWith( "System" ) || name.StartsWith( "Microsoft" ) || name.StartsWith( "xunit" ) || name is "mscorlib" or "netstandard" ) continue;

			Type[] types;
			try { types = a.GetTypes(); }
			catch ( ReflectionTypeLoadException e ) { types = e.Types.Where( t => t is not null ).ToArray(); }
			foreach ( var t in types ) yield return t;
		}
	}
}

// Stand-in for the engine's console: [ConCmd] / [ConVar] found by reflection, and [CodeGenerator] wrappers.
using System.Globalization;
using System.Reflection;

namespace Sandbox;

[AttributeUsage( AttributeTargets.Method )]
public class ConCmdAttribute : Attribute
{
	public string Name { get; }

	public ConCmdAttribute( string name = null ) { Name = name; }
}

[AttributeUsage( AttributeTargets.Property )]
public class ConVarAttribute : Attribute
{
	public string Name { get; }
	public string Help { get; set; }

	public ConVarAttribute( string name = null ) { Name = name; }
}

[Flags]
public enum CodeGeneratorFlags
{
	WrapPropertySet = 1,
	WrapPropertyGet = 2,
	WrapMethod = 4,
	Static = 8,
	Instance = 16,
}

/// <summary>
/// On an attribute class: members carrying that attribute are wrapped through the static callback named
/// by <see cref="CallbackName"/> ("Namespace.Class.Method"). A static member is wrapped only when the flags
/// include Static, an instance member only when they include Instance.
/// </summary>
[AttributeUsage( AttributeTargets.Class, AllowMultiple = true )]
public class CodeGeneratorAttribute : Attribute
{
	public CodeGeneratorFlags Flags { get; }
	public string CallbackName { get; }

	public CodeGeneratorAttribute( CodeGeneratorFlags flags, string callbackName )
	{
		Flags = flags;
		CallbackName = callbackName;
	}
}

public struct WrappedPropertySet<T>
{
	public T Value { get; set; }
	public Action<T> Setter { get; set; }
}

public struct WrappedPropertyGet<T>
{
	public T Value { get; set; }
}

public struct WrappedMethod
{
	internal Action Body;

	/// <summary>Runs the wrapped method's body.</summary>
	public void Resume() => Body?.Invoke();
}

public static class ConsoleSystem
{
	static Dictionary<string, MemberInfo> members;
	static int assemblyCount;

	/// <summary>Runs `command args...`, or with a convar name sets it (`name value`) or prints it (`name`).</summary>
	public static void Run( string line )
	{
		var args = Split( line );
		if ( args.Count == 0 ) return;

		Find();
		if ( !members.TryGetValue( args[0], out var member ) )
		{
			Log.Warning( $"Unknown command: {args[0]}" );
			return;
		}

		if ( member is MethodInfo method ) RunCommand( method, args.Skip( 1 ).ToList() );
		else if ( args.Count > 1 ) SetVar( (PropertyInfo)member, string.Join( " ", args.Skip( 1 ) ) );
		else EngineHost.Output.WriteLine( $"{args[0]} = {GetVar( (PropertyInfo)member )}" );
	}

	/// <summary>Splits on spaces; double quotes keep a value with spaces together.</summary>
	internal static List<string> Split( string line )
	{
		var parts = new List<string>();
		var current = new System.Text.StringBuilder();
		bool quoted = false, any = false;
		foreach ( var c in line ?? "" )
		{
			if ( c == '"' ) { quoted = !quoted; any = true; }
			else if ( char.IsWhiteSpace( c ) && !quoted )
			{
				if ( any ) parts.Add( current.ToString() );
				current.Clear();
				any = false;
			}
			else { current.Append( c ); any = true; }
		}
		if ( any ) parts.Add( current.ToString() );
		return parts;
	}

	static void Find()
	{
		var assemblies = AppDomain.CurrentDomain.GetAssemblies();
		if ( members is not null && assemblies.Length == assemblyCount ) return;
		assemblyCount = assemblies.Length;
		members = new( StringComparer.OrdinalIgnoreCase );

		const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly;
		foreach ( var type in TypeScan.All( assemblies ) )
		{
			foreach ( var m in type.GetMethods( flags ) )
				if ( m.GetCustomAttribute<ConCmdAttribute>() is { } cmd ) members[cmd.Name ?? m.Name] = m;
			foreach ( var p in type.GetProperties( flags ) )
				if ( p.GetCustomAttribute<ConVarAttribute>() is { } var ) members[var.Name ?? p.Name] = p;
		}
	}

	/// <summary>The wrapper callbacks that apply to this member for this kind of wrap, outermost first.</summary>
	static IEnumerable<MethodInfo> Wrappers( MemberInfo member, bool isStatic, CodeGeneratorFlags kind )
	{
		foreach ( var attribute in member.GetCustomAttributes( true ) )
		{
			foreach ( var gen in attribute.GetType().GetCustomAttributes<CodeGeneratorAttribute>( true ) )
			{
				if ( !gen.Flags.HasFlag( kind ) ) continue;
				if ( !gen.Flags.HasFlag( isStatic ? CodeGeneratorFlags.Static : CodeGeneratorFlags.Instance ) ) continue;

				var dot = gen.CallbackName.LastIndexOf( '.' );
				var typeName = gen.CallbackName[..dot];
				var type = attribute.GetType().FullName == typeName ? attribute.GetType()
					: AppDomain.CurrentDomain.GetAssemblies().Select( a => a.GetType( typeName ) ).FirstOrDefault( t => t is not null );
				var callback = type?.GetMethod( gen.CallbackName[(dot + 1)..], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static );
				if ( callback is null ) Log.Warning( $"Code generator callback not found: {gen.CallbackName}" );
				else yield return callback;
			}
		}
	}

	static void RunCommand( MethodInfo method, List<string> args )
	{
		var parameters = method.GetParameters();
		var values = new object[parameters.Length];
		for ( int i = 0; i < parameters.Length; i++ )
		{
			var p = parameters[i];
			if ( p.GetCustomAttribute<ParamArrayAttribute>() is not null )
				values[i] = args.Skip( i ).Select( a => ConvertArg( a, p.ParameterType.GetElementType() ) ).ToArray().ToTypedArray( p.ParameterType.GetElementType() );
			else if ( i < args.Count ) values[i] = ConvertArg( args[i], p.ParameterType );
			else if ( p.HasDefaultValue ) values[i] = p.DefaultValue;
			else values[i] = p.ParameterType.IsValueType ? Activator.CreateInstance( p.ParameterType ) : null;
		}

		Action body = () => method.Invoke( null, values );
		foreach ( var callback in Wrappers( method, true, CodeGeneratorFlags.WrapMethod ).Reverse() )
		{
			var inner = body;
			var wrapped = new WrappedMethod { Body = inner };
			body = () => callback.Invoke( null, callback.GetParameters().Length > 1 ? new object[] { wrapped, values } : new object[] { wrapped } );
		}
		Unwrap( body );
	}

	static void SetVar( PropertyInfo property, string text )
	{
		var value = ConvertArg( text, property.PropertyType );
		Action<object> setter = v => property.SetValue( null, v );
		foreach ( var callback in Wrappers( property, true, CodeGeneratorFlags.WrapPropertySet ).Reverse() )
		{
			var inner = setter;
			var wrapType = typeof( WrappedPropertySet<> ).MakeGenericType( property.PropertyType );
			setter = v =>
			{
				var wrap = Activator.CreateInstance( wrapType );
				wrapType.GetProperty( "Value" ).SetValue( wrap, v );
				wrapType.GetProperty( "Setter" ).SetValue( wrap, TypedAction( property.PropertyType, inner ) );
				Typed( callback, property.PropertyType ).Invoke( null, new[] { wrap } );
			};
		}
		Unwrap( () => setter( value ) );
	}

	static object GetVar( PropertyInfo property )
	{
		var value = property.GetValue( null );
		foreach ( var callback in Wrappers( property, true, CodeGeneratorFlags.WrapPropertyGet ).Reverse() )
		{
			var wrapType = typeof( WrappedPropertyGet<> ).MakeGenericType( property.PropertyType );
			var wrap = Activator.CreateInstance( wrapType );
			wrapType.GetProperty( "Value" ).SetValue( wrap, value );
			value = Typed( callback, property.PropertyType ).Invoke( null, new[] { wrap } );
		}
		return value;
	}

	static MethodInfo Typed( MethodInfo callback, Type t ) => callback.IsGenericMethodDefinition ? callback.MakeGenericMethod( t ) : callback;

	static Delegate TypedAction( Type t, Action<object> action ) =>
		(Delegate)typeof( ConsoleSystem ).GetMethod( nameof( MakeAction ), BindingFlags.NonPublic | BindingFlags.Static )
			.MakeGenericMethod( t ).Invoke( null, new object[] { action } );

	static Action<T> MakeAction<T>( Action<object> action ) => v => action( v );

	/// <summary>Exceptions thrown by the game code surface as themselves, not as reflection wrappers.</summary>
	static void Unwrap( Action action )
	{
		try { action(); }
		catch ( TargetInvocationException e ) when ( e.InnerException is not null )
		{
			Exception inner = e;
			while ( inner is TargetInvocationException { InnerException: { } next } ) inner = next;
			System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture( inner ).Throw();
		}
	}

	static object ConvertArg( string text, Type type )
	{
		type = Nullable.GetUnderlyingType( type ) ?? type;
		if ( type == typeof( string ) || type == typeof( object ) ) return text;
		if ( type.IsEnum ) return Enum.Parse( type, text, true );
		if ( type == typeof( bool ) ) return text is "1" || text.Equals( "true", StringComparison.OrdinalIgnoreCase );
		return System.Convert.ChangeType( text, type, CultureInfo.InvariantCulture );
	}

	static Array ToTypedArray( this object[] items, Type elementType )
	{
		var array = Array.CreateInstance( elementType, items.Length );
		items.CopyTo( array, 0 );
		return array;
	}
}

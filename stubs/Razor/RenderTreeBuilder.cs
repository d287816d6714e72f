// Stand-in for the engine's render tree builder, which the Razor compiler's output calls to build panels.
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using Sandbox;
using Sandbox.UI;

namespace Microsoft.AspNetCore.Components
{
	/// <summary>Turns static markup (a small HTML subset) into builder calls.</summary>
	internal static class Markup
	{
		static readonly string[] VoidTags = { "img", "br", "hr", "input" };
		static readonly Regex Attr = new( @"([^\s=/]+)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s""'>]+)))?" );

		internal static void Parse( Rendering.RenderTreeBuilder builder, int sequence, string html )
		{
			int i = 0, open = 0;
			while ( i < html.Length )
			{
				int lt = html.IndexOf( '<', i );
				if ( lt < 0 ) lt = html.Length;
				if ( lt > i ) builder.AddContent( sequence, System.Net.WebUtility.HtmlDecode( html[i..lt] ) );
				if ( lt >= html.Length ) break;
				if ( string.CompareOrdinal( html, lt, "<!--", 0, 4 ) == 0 )
				{
					int end = html.IndexOf( "-->", lt, StringComparison.Ordinal );
					i = end < 0 ? html.Length : end + 3;
					continue;
				}
				int gt = lt + 1;
				for ( char quote = '\0'; gt < html.Length && (quote != '\0' || html[gt] != '>'); gt++ )
					if ( html[gt] == '"' || html[gt] == '\'' ) quote = quote == '\0' ? html[gt] : quote == html[gt] ? '\0' : quote;
				var tag = html[(lt + 1)..Math.Min( gt, html.Length )].Trim();
				i = gt + 1;
				if ( tag.StartsWith( '/' ) )
				{
					if ( open > 0 ) { builder.CloseElement(); open--; }
					continue;
				}
				bool selfClosing = tag.EndsWith( '/' );
				if ( selfClosing ) tag = tag[..^1];
				var name = tag.Split( (char[])null, 2, StringSplitOptions.RemoveEmptyEntries ).FirstOrDefault() ?? "div";
				builder.OpenElement( sequence, name );
				foreach ( Match m in Attr.Matches( tag[name.Length..] ) )
				{
					var value = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value;
					builder.AddAttribute( sequence, m.Groups[1].Value, System.Net.WebUtility.HtmlDecode( value ) );
				}
				if ( selfClosing || VoidTags.Contains( name.ToLowerInvariant() ) ) builder.CloseElement();
				else open++;
			}
			for ( ; open > 0; open-- ) builder.CloseElement();
		}
	}
}

namespace Microsoft.AspNetCore.Components.Rendering
{
	/// <summary>
	/// Builds one owner's part of a panel tree. Elements are matched to the panels this owner built
	/// last time by sequence number and tag (in order), so rebuilt panels keep their state. A
	/// "root" element at the top maps to the owner's own panel.
	/// </summary>
	public sealed class RenderTreeBuilder
	{
		sealed class Frame
		{
			public Panel Panel;
			public List<Panel> Old, New = new();
		}

		static Dictionary<string, Type> panelTypes;
		static int assemblyCount;
		static readonly HashSet<string> reported = new();

		readonly object owner;
		readonly Panel root;
		readonly List<Frame> stack = new();

		Frame Top => stack[^1];

		internal RenderTreeBuilder( object owner, Panel root )
		{
			this.owner = owner;
			this.root = root;
			stack.Add( Begin( root ) );
		}

		/// <summary>Runs one build of an owner's tree into its root panel.</summary>
		internal static void Render( object owner, Panel root, Action<RenderTreeBuilder> build )
		{
			var builder = new RenderTreeBuilder( owner, root );
			try { build( builder ); }
			catch ( Exception e ) { Report( owner, e ); }
			while ( builder.stack.Count > 1 ) builder.CloseElement();
			builder.End( builder.stack[0] );
		}

		/// <summary>Logs a UI exception once per owner type and message, as the engine keeps running.</summary>
		internal static void Report( object owner, Exception e )
		{
			if ( e is TargetInvocationException { InnerException: not null } ) e = e.InnerException;
			var text = $"{owner.GetType().Name}: {e.GetType().Name}: {e.Message}";
			if ( reported.Add( text ) ) Log.Warning( text );
		}

		Frame Begin( Panel panel ) => new() { Panel = panel, Old = panel.children.Where( c => c.BuiltBy == owner ).ToList() };

		void End( Frame frame )
		{
			foreach ( var old in frame.Old ) old.Delete();
			var others = frame.Panel.children.Where( c => c.BuiltBy != owner ).ToList();
			frame.Panel.children.Clear();
			frame.Panel.children.AddRange( frame.New.Where( c => c.IsValid ) );
			frame.Panel.children.AddRange( others );
			if ( frame.Panel != root ) frame.Panel.ParametersSet();
		}

		public void OpenElement( int sequence, string elementName ) => Open( sequence, elementName, null );

		/// <summary>
		/// The key argument is dropped here, so keyed elements are matched only by sequence and
		/// tag. In Razor's own builder, a key keeps an element tied to the same instance when its
		/// siblings move.
		/// </summary>
		public void OpenElement( int sequence, string elementName, string key ) => Open( sequence, elementName, null );

		public void OpenElement<T>( int sequence, string elementName ) where T : Panel => Open( sequence, elementName ?? typeof( T ).Name, typeof( T ) );

		void Open( int sequence, string elementName, Type type )
		{
			var name = (elementName ?? "div").ToLowerInvariant();
			if ( stack.Count == 1 && name == "root" && type == null )
			{
				root.ResetFromTree( owner, true );
				stack.Add( stack[0] );
				return;
			}
			type ??= Resolve( name ) ?? typeof( Panel );
			var top = Top;
			var panel = top.Old.FirstOrDefault( c => c.Seq == sequence && c.ElementName == name && c.GetType() == type );
			if ( panel != null ) top.Old.Remove( panel );
			else
			{
				panel = (Panel)Activator.CreateInstance( type );
				panel.ElementName = name;
				panel.Seq = sequence;
				panel.BuiltBy = owner;
			}
			panel.ResetFromTree( owner, false );
			panel.parent = top.Panel;
			top.New.Add( panel );
			stack.Add( Begin( panel ) );
		}

		public void CloseElement()
		{
			if ( stack.Count < 2 ) return;
			var frame = Top;
			stack.RemoveAt( stack.Count - 1 );
			if ( frame != stack[0] ) End( frame );
		}

		/// <summary>
		/// The sequence argument is ignored by every AddAttribute and AddContent overload here, and
		/// only element opening uses sequence. Blazor's builder records every frame's sequence
		/// number and diffs on it.
		/// </summary>
		public void AddAttribute( int sequence, string name, string value ) => Attribute( name, value );

		public void AddAttribute( int sequence, string name, bool value ) => Attribute( name, value );

		public void AddAttribute( int sequence, string name, object value ) => Attribute( name, value );

		public void AddAttribute( int sequence, string name, Action value ) => Attribute( name, value );

		void Attribute( string name, object value )
		{
			var panel = Top.Panel;
			if ( string.Equals( name, "class", StringComparison.OrdinalIgnoreCase ) )
			{
				panel.SetTreeClasses( value?.ToString(), Top == stack[0] );
				return;
			}
			if ( name == "@ref" )
			{
				Capture( owner, value as string, panel );
				return;
			}
			var property = panel.GetType().GetProperties().FirstOrDefault( p => string.Equals( p.Name, name, StringComparison.OrdinalIgnoreCase ) );
			if ( property is { CanWrite: true } && property.GetIndexParameters().Length == 0 )
			{
				try { property.SetValue( panel, Convert( value, property.PropertyType ) ); }
				catch ( Exception e ) { Report( panel, e ); }
				return;
			}
			(Top == stack[0] ? panel.RootAttributes : panel.Attributes)[name] = value;
		}

		static object Convert( object value, Type type )
		{
			if ( value == null || type.IsInstanceOfType( value ) ) return value;
			var target = Nullable.GetUnderlyingType( type ) ?? type;
			if ( value is Delegate d && typeof( Delegate ).IsAssignableFrom( target ) ) return Delegate.CreateDelegate( target, d.Target, d.Method );
			if ( target.IsEnum ) return value is string s ? Enum.Parse( target, s, true ) : Enum.ToObject( target, value );
			return System.Convert.ChangeType( value, target, CultureInfo.InvariantCulture );
		}

		/// <summary>Sets the owner's field or property of that name (an @ref) to the panel.</summary>
		static void Capture( object target, string name, Panel panel )
		{
			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
			for ( var t = target.GetType(); t != null && name != null; t = t.BaseType )
			{
				if ( t.GetField( name, flags ) is { } field && field.FieldType.IsInstanceOfType( panel ) ) { field.SetValue( target, panel ); return; }
				if ( t.GetProperty( name, flags ) is { CanWrite: true } property && property.PropertyType.IsInstanceOfType( panel ) ) { property.SetValue( target, panel ); return; }
			}
		}

		public void AddReferenceCapture<T>( int sequence, T value, Action<T> capture )
		{
			if ( Top.Panel is T panel ) capture( panel );
		}

		public void AddContent( int sequence, string textContent ) => Top.Panel.AddText( owner, textContent );

		public void AddContent( int sequence, object textContent ) => AddContent( sequence, textContent is IFormattable f ? f.ToString( null, CultureInfo.InvariantCulture ) : textContent?.ToString() );

		public void AddMarkupContent( int sequence, string markupContent ) => Markup.Parse( this, sequence, markupContent ?? "" );

		public void AddLocation( string file, int line, int column ) { }

		/// <summary>The Panel subclass named by a tag, case-insensitive, from any loaded assembly.</summary>
		static Type Resolve( string name )
		{
			var assemblies = AppDomain.CurrentDomain.GetAssemblies();
			if ( panelTypes == null || assemblies.Length != assemblyCount )
			{
				assemblyCount = assemblies.Length;
				panelTypes = new( StringComparer.OrdinalIgnoreCase );
				foreach ( var assembly in assemblies )
				{
					Type[] types;
					try { types = assembly.GetTypes(); }
					catch ( ReflectionTypeLoadException e ) { types = e.Types.Where( t => t != null ).ToArray(); }
					foreach ( var t in types )
						if ( typeof( Panel ).IsAssignableFrom( t ) && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructor( Type.EmptyTypes ) != null )
							panelTypes.TryAdd( t.Name, t );
				}
			}
			return panelTypes.GetValueOrDefault( name );
		}
	}
}

// Stand-in for the engine's UI panel: an element of a panel tree with classes, style, text and its own render tree.
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components.Rendering;

namespace Sandbox.UI;

public class Panel : IValid
{
	internal Panel parent;
	internal readonly List<Panel> children = new();
	readonly List<string> classes = new();
	readonly List<(float At, Action Action)> timers = new();
	string[] treeClasses = [], rootClasses = [];
	bool built, dirty, deleted;
	int lastHash;

	/// <summary>Who built this panel from a render tree (a Panel or PanelComponent), and at which sequence number.</summary>
	internal object BuiltBy;
	internal int Seq;
	/// <summary>Attributes that are not properties (onclick handlers, style, src ...), from the tree that built this panel and from its own root.</summary>
	internal readonly Dictionary<string, object> Attributes = new( StringComparer.OrdinalIgnoreCase ), RootAttributes = new( StringComparer.OrdinalIgnoreCase );
	/// <summary>The tree whose content is the text; another tree's content replaces it.</summary>
	internal object TextBy;
	/// <summary>Set on the root panel of a PanelComponent.</summary>
	internal PanelComponent OwnerComponent;

	public Panel()
	{
		ElementName = GetType().Name.ToLowerInvariant();
	}

	public string ElementName { get; set; }

	/// <summary>The text content of this element (text children are not panels here).</summary>
	public string Text { get; set; }

	public Styles Style { get; } = new();

	public bool IsValid => !deleted;

	public Panel Parent
	{
		get => parent;
		set
		{
			if ( value != null ) value.AddChild( this );
			else { parent?.children.Remove( this ); parent = null; }
		}
	}

	public IEnumerable<Panel> Children => children;

	public IEnumerable<Panel> Descendants => children.SelectMany( c => c.Descendants.Prepend( c ) );

	public IEnumerable<string> Classes => classes;

	/// <summary>The scene of the PanelComponent this panel is under, or the active scene.</summary>
	public Scene Scene
	{
		get
		{
			for ( var p = this; p != null; p = p.parent )
				if ( p.OwnerComponent != null ) return p.OwnerComponent.Scene;
			return Game.ActiveScene;
		}
	}

	public void AddChild( Panel panel )
	{
		if ( panel == null || panel == this ) return;
		panel.parent?.children.Remove( panel );
		panel.parent = this;
		children.Add( panel );
	}

	public void Delete()
	{
		parent?.children.Remove( this );
		parent = null;
		deleted = true;
		foreach ( var c in children.ToList() ) c.Delete();
	}

	public void AddClass( string name )
	{
		foreach ( var c in Split( name ) )
			if ( !classes.Contains( c ) ) classes.Add( c );
	}

	public void RemoveClass( string name )
	{
		foreach ( var c in Split( name ) ) classes.Remove( c );
	}

	public bool HasClass( string name ) => classes.Contains( name );

	/// <summary>Adds the class and removes it again after the given seconds.</summary>
	public void FlashClass( string name, float seconds )
	{
		AddClass( name );
		Invoke( seconds, () => RemoveClass( name ) );
	}

	/// <summary>Runs the action after the given seconds of game time, while the panel is in a ticking tree.</summary>
	public void Invoke( float seconds, Action action ) => timers.Add( (Time.Now + seconds, action) );

	public void StateHasChanged() => dirty = true;

	protected virtual void BuildRenderTree( RenderTreeBuilder builder ) { }

	protected virtual int BuildHash() => 0;

	public virtual void Tick() { }

	protected virtual void OnAfterTreeRender( bool firstTime ) { }

	protected virtual void OnParametersSet() { }

	static string[] Split( string names ) => (names ?? "").Split( (char[])null, StringSplitOptions.RemoveEmptyEntries );

	static readonly Dictionary<Type, bool> hasTree = new();

	bool HasTree
	{
		get
		{
			var type = GetType();
			if ( !hasTree.TryGetValue( type, out var has ) )
				hasTree[type] = has = type.GetMethod( nameof( BuildRenderTree ), BindingFlags.NonPublic | BindingFlags.Instance, [typeof( RenderTreeBuilder )] ).DeclaringType != typeof( Panel );
			return has;
		}
	}

	/// <summary>Classes from a tree's class attribute replace the ones it set before; the root keeps its own set.</summary>
	internal void SetTreeClasses( string value, bool asRoot )
	{
		foreach ( var c in asRoot ? rootClasses : treeClasses ) classes.Remove( c );
		var list = Split( value );
		if ( asRoot ) rootClasses = list;
		else treeClasses = list;
		AddClass( value );
	}

	internal void ResetFromTree( object owner, bool asRoot )
	{
		if ( TextBy == owner ) Text = null;
		SetTreeClasses( null, asRoot );
		(asRoot ? RootAttributes : Attributes).Clear();
	}

	internal void AddText( object owner, string text )
	{
		if ( TextBy != owner ) Text = null;
		TextBy = owner;
		Text += text;
	}

	internal object Attribute( string name ) => Attributes.GetValueOrDefault( name ) ?? RootAttributes.GetValueOrDefault( name );

	/// <summary>A parent's rebuild hands its attributes on again, so the child rebuilds with them.</summary>
	internal void ParametersSet()
	{
		dirty = true;
		try { OnParametersSet(); }
		catch ( Exception e ) { RenderTreeBuilder.Report( this, e ); }
	}

	/// <summary>The text as shown: whitespace runs collapsed, trimmed.</summary>
	internal string ShownText => Regex.Replace( Text ?? "", @"\s+", " " ).Trim();

	/// <summary>Runs this panel's click handlers (onmousedown, onclick, Button.OnClicked); false when it has none.</summary>
	internal bool Click()
	{
		var handlers = new object[] { Attribute( "onmousedown" ), Attribute( "onclick" ), (this as Button)?.OnClicked }.OfType<Delegate>().ToList();
		foreach ( var handler in handlers )
		{
			var args = handler.Method.GetParameters().Select( p => p.ParameterType.IsValueType ? Activator.CreateInstance( p.ParameterType ) : null ).ToArray();
			try { handler.DynamicInvoke( args ); }
			catch ( TargetInvocationException e ) when ( e.InnerException != null ) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw( e.InnerException ); }
		}
		if ( handlers.Count == 0 ) return false;
		(BuiltBy as Panel)?.StateHasChanged();
		(BuiltBy as PanelComponent)?.StateHasChanged();
		StateHasChanged();
		return true;
	}

	/// <summary>One frame for this panel and its children: timers and Tick (when ticking), then its own tree when its hash changed.</summary>
	internal void Update( bool tick )
	{
		if ( tick )
		{
			foreach ( var timer in timers.Where( t => t.At <= Time.Now ).ToList() )
			{
				timers.Remove( timer );
				try { timer.Action(); }
				catch ( Exception e ) { RenderTreeBuilder.Report( this, e ); }
			}
			if ( deleted ) return;
			try { Tick(); }
			catch ( Exception e ) { RenderTreeBuilder.Report( this, e ); }
		}
		if ( deleted ) return;
		if ( HasTree )
		{
			int hash = lastHash;
			try { hash = BuildHash(); }
			catch ( Exception e ) { RenderTreeBuilder.Report( this, e ); }
			if ( !built || dirty || hash != lastHash )
			{
				var first = !built;
				built = true;
				// State set in OnAfterTreeRender( true ) shows with one more build.
				dirty = first;
				lastHash = hash;
				RenderTreeBuilder.Render( this, this, BuildRenderTree );
				try { OnAfterTreeRender( first ); }
				catch ( Exception e ) { RenderTreeBuilder.Report( this, e ); }
			}
		}
		foreach ( var c in children.ToList() )
			if ( c.parent == this ) c.Update( tick );
	}
}

public enum LengthUnit
{
	Percentage
}

public struct Length
{
	public float Value { get; set; }
	public LengthUnit Unit { get; set; }

	public static Length Percent( float value ) => new() { Value = value, Unit = LengthUnit.Percentage };
	public override string ToString() => Unit == LengthUnit.Percentage ? $"{Value}%" : $"{Value}px";
}

/// <summary>Style values set from code (the style attribute of a tree is kept as text).</summary>
public class Styles
{
	public Length? Left { get; set; }
	public Length? Top { get; set; }
}

[AttributeUsage( AttributeTargets.Class, AllowMultiple = true )]
public class StyleSheetAttribute : Attribute
{
}

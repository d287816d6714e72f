// Stand-in for the host's view of the UI: prints the panel trees of a scene and clicks elements by their text.
using System.Text;
using System.Text.RegularExpressions;

namespace Sandbox.UI;

public static class UiHost
{
	/// <summary>Every enabled PanelComponent's tree, one element a line, indented by depth (a leaf closes on its line); elements with the class "hidden" or a style of opacity 0 are left out.</summary>
	public static string Dump( Scene scene )
	{
		var text = new StringBuilder();
		foreach ( var component in Refresh( scene ) )
			Write( text, component.Panel, 0 );
		return text.ToString();
	}

	/// <summary>Runs the click handler of the first shown element whose own text is (exactly, else in any case, else contains) the given text, or of its nearest ancestor that has one.</summary>
	public static bool Click( Scene scene, string text )
	{
		text = text?.Trim();
		if ( string.IsNullOrEmpty( text ) ) return false;
		var shown = Refresh( scene ).SelectMany( c => Shown( c.Panel ) ).ToList();
		var hit = shown.FirstOrDefault( p => p.ShownText == text )
			?? shown.FirstOrDefault( p => string.Equals( p.ShownText, text, StringComparison.OrdinalIgnoreCase ) )
			?? shown.FirstOrDefault( p => p.ShownText.Contains( text, StringComparison.OrdinalIgnoreCase ) );
		for ( var p = hit; p != null; p = p.Parent )
			if ( p.Click() ) return true;
		return false;
	}

	/// <summary>Brings the trees up to date (without ticking) so a dump or click sees the latest state.</summary>
	static List<PanelComponent> Refresh( Scene scene )
	{
		var components = scene?.GetAllComponents<PanelComponent>().ToList() ?? new();
		foreach ( var c in components ) c.Update( false );
		return components;
	}

	static IEnumerable<Panel> Shown( Panel panel )
	{
		if ( Hidden( panel ) ) yield break;
		yield return panel;
		foreach ( var c in panel.Children.ToList() )
			foreach ( var p in Shown( c ) ) yield return p;
	}

	static bool Hidden( Panel panel ) =>
		panel.HasClass( "hidden" ) || Regex.IsMatch( panel.Attribute( "style" ) as string ?? "", @"opacity:\s*0(?![.,\d])" );

	static void Write( StringBuilder text, Panel panel, int depth )
	{
		if ( Hidden( panel ) ) return;
		text.Append( ' ', depth * 2 ).Append( '<' ).Append( panel.ElementName );
		if ( panel.Classes.Any() ) text.Append( " class=\"" ).Append( string.Join( " ", panel.Classes ) ).Append( '"' );
		text.Append( '>' ).Append( panel.ShownText );
		if ( !panel.Children.Any() ) text.Append( "</" ).Append( panel.ElementName ).Append( '>' );
		text.Append( '\n' );
		foreach ( var c in panel.Children )
			Write( text, c, depth + 1 );
	}
}

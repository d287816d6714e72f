// Stand-in for the engine's editor attributes; they only mark members.
namespace Sandbox;

[AttributeUsage( AttributeTargets.All )] public class PropertyAttribute : Attribute { }
[AttributeUsage( AttributeTargets.All )] public class TextAreaAttribute : Attribute { }
[AttributeUsage( AttributeTargets.All )] public class HideAttribute : Attribute { }
/// <summary>
/// Only a marker: nothing here finds or adds a component, while in s&amp;box a [RequireComponent]
/// property gets its component, created if missing.
/// </summary>
[AttributeUsage( AttributeTargets.All )] public class RequireComponentAttribute : Attribute { }
[AttributeUsage( AttributeTargets.All )] public class MapAssetPathAttribute : Attribute { }

[AttributeUsage( AttributeTargets.All )]
public class RangeAttribute : Attribute
{
	public float Min { get; }
	public float Max { get; }
	public RangeAttribute( float min, float max ) { Min = min; Max = max; }
}

[AttributeUsage( AttributeTargets.All )]
public class StepAttribute : Attribute
{
	public float Step { get; }
	public StepAttribute( float step ) { Step = step; }
}

[AttributeUsage( AttributeTargets.All )]
public class GroupAttribute : Attribute
{
	public string Value { get; }
	public GroupAttribute( string value ) { Value = value; }
}

[AttributeUsage( AttributeTargets.All )]
public class FeatureAttribute : Attribute
{
	public string Value { get; }
	public FeatureAttribute( string value ) { Value = value; }
}

[AttributeUsage( AttributeTargets.All )]
public class TitleAttribute : Attribute
{
	public string Value { get; }
	public TitleAttribute( string value ) { Value = value; }
}

[AttributeUsage( AttributeTargets.All )]
public class IconAttribute : Attribute
{
	public string Value { get; }
	public IconAttribute( string value ) { Value = value; }
}

[AttributeUsage( AttributeTargets.Method )]
public class ButtonAttribute : Attribute
{
	public string Title { get; }
	public string Icon { get; }
	public ButtonAttribute( string title = "", string icon = "" ) { Title = title; Icon = icon; }
}

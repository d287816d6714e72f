// Stand-in for the engine's stock panels: DropDown (with Option), Button and Scrollbar.
namespace Sandbox.UI;

public class Option
{
	public string Title { get; set; }
	public object Value { get; set; }
}

/// <summary>A drop-down list; it shows the selected option's title as its text.</summary>
public class DropDown : Panel
{
	Option selected;

	public List<Option> Options { get; set; } = new();

	public Option Selected
	{
		get => selected;
		set
		{
			selected = value;
			Text = value?.Title;
		}
	}
}

/// <summary>A button; its text comes from its content and a click runs OnClicked.</summary>
public class Button : Panel
{
	public Action OnClicked { get; set; }
}

public class Scrollbar : Panel
{
	public Panel TargetPanel { get; set; }
}

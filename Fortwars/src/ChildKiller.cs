/*
 * Waits one second after start, then destroys every child in the children collection read before
 * the wait.
 */
namespace Fortwars;

public sealed class ChildKiller : Component
{
	protected override void OnStart()
	{
		DeleteChildrenWithDelay();
	}
	
	private async void DeleteChildrenWithDelay()
	{
		var childList = GameObject.Children;
		
		await Task.Delay( 1000 );
		
		foreach ( GameObject child in childList )
		{
			child.Destroy();
		}
	}
}

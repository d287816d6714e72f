namespace BNB;

public static class Utils
{
	/// <summary> The developer check: whether the local connection may cheat. </summary>
	public static bool IsFish() => Fortwars.SpecialUserRegistry.CanCheat( Connection.Local );
}

// Stand-in for the outside library's hashing helper.
namespace SmallFishUtils;

public static class EnumerableExtensions
{
	/// <summary>Order-dependent hash of the selected hashes of all elements.</summary>
	public static int HashCombine<T>( this IEnumerable<T> items, Func<T, int> hash )
	{
		var h = new HashCode();
		if ( items != null )
			foreach ( var x in items ) h.Add( hash( x ) );
		return h.ToHashCode();
	}
}

// Stand-in for the outside library's collection extensions.
namespace GameFish.Extensions
{
	public static class EnumerableExtensions
	{
		/// <summary>A random element, or default when there is none.</summary>
		public static T PickRandom<T>( this IEnumerable<T> items )
		{
			var list = items as IList<T> ?? items?.ToList();
			return list is { Count: > 0 } ? list[Random.Shared.Next( list.Count )] : default;
		}

		/// <summary>Index of the first element equal to item, or -1.</summary>
		public static int IndexOf<T>( this IEnumerable<T> items, T item )
		{
			int i = 0;
			foreach ( var x in items )
			{
				if ( EqualityComparer<T>.Default.Equals( x, item ) ) return i;
				i++;
			}
			return -1;
		}
	}
}

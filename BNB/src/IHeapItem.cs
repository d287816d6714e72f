namespace BNB;

/// <summary> Comparable and tracks an index value, for use in a heap. </summary>
public interface IHeapItem<T> : IComparable<T>
{
	/// <summary>
	/// Position of this item inside the heap's storage, so the item can be found again without a
	/// search.
	/// </summary>
	int HeapIndex { get; set; }
}

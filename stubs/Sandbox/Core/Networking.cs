// Stand-in for the engine's networking attributes, flags and the object Network accessor (one process: markers only).
namespace Sandbox;

[Flags]
public enum SyncFlags
{
	None = 0,
	FromHost = 1,
	Query = 2,
}

[Flags]
public enum NetFlags
{
	None = 0,
	Reliable = 1,
}

public enum OwnerTransfer
{
	Takeover,
}

public enum NetworkMode
{
	Object,
	Snapshot,
}

/// <summary>Marks a synced property; in one process every copy is the same object, so nothing is done.</summary>
[AttributeUsage( AttributeTargets.Property | AttributeTargets.Field )]
public class SyncAttribute( SyncFlags flags = SyncFlags.None ) : Attribute;

/// <summary>Rpc markers; the methods just run locally at once.</summary>
public static class Rpc
{
	[AttributeUsage( AttributeTargets.Method )]
	public class BroadcastAttribute( NetFlags flags = NetFlags.None ) : Attribute;

	[AttributeUsage( AttributeTargets.Method )]
	public class OwnerAttribute( NetFlags flags = NetFlags.None ) : Attribute;

	[AttributeUsage( AttributeTargets.Method )]
	public class HostAttribute( NetFlags flags = NetFlags.None ) : Attribute;
}

[AttributeUsage( AttributeTargets.Method )]
public class BroadcastAttribute( NetFlags flags = NetFlags.None ) : Attribute;

/// <summary>GameObject.Network: ownership of an object tree.</summary>
public sealed class NetworkAccessor
{
	readonly GameObject go;
	internal NetworkAccessor( GameObject go ) => this.go = go;

	/// <summary>The owner of the nearest ancestor (or self) that has one; null means the host controls it.</summary>
	public Connection Owner
	{
		get
		{
			for ( var o = go; o is not null; o = o.Parent )
				if ( o.owner is not null ) return o.owner;
			return null;
		}
	}

	public void TakeOwnership() => go.owner = Connection.Local;
	public void SetOwnerTransfer( OwnerTransfer transfer ) => go.ownerTransfer = transfer;
}

/*
 * Implementers report whether network state is out of sync and attempt resynchronization; both
 * methods return bool.
 */
namespace BNB.Net;

public interface INetworkValidation
{
	[return: System.ComponentModel.Description( "If this should be reported as desychronized." )]
	public bool IsNetworkStateValid();

	[System.ComponentModel.Description( "Attempt resynchronization." )]
	public bool TryValidateNetworkState();
}

/*
 * Rebuilds the scoreboard when the player count changes, or when pings change, with ping rechecked
 * at most about once per second.
 */
using System;
using Sandbox;
using Sandbox.UI;
using System.Linq;

namespace Fortwars;

[StyleSheet]
public partial class Scoreboard : Panel
{
	private int _cachedPingHash;
	private RealTimeSince _lastPingUpdate = 0;


	protected override int BuildHash()
	{
		if ( _lastPingUpdate > 1f )
		{
			// Pings are truncated to int and folded in connection order.
			_cachedPingHash = Connection.All.Aggregate( 0, ( hash, c ) => HashCode.Combine( hash, (int)c.Ping ) );
			_lastPingUpdate = 0;
		}
		var networkHash = HashCode.Combine( Connection.All.Count, _cachedPingHash );
		return networkHash;
	}
}

/*
 * Holds fixed lists of developer and banned SteamIds and offers Connection extension methods built
 * on them. CanCheat gates cheat actions, and TryCheat runs a callback only when CanCheat passes.
 * CheckBanStatus chains IsBanned and GetBanReason, then kicks the connection. Both lists are
 * compiled in, so a change to either needs a rebuild.
 */
using Sandbox;
using System;
using System.Linq;

namespace Fortwars
{
    /// <summary>
    /// Centralized registry for special users (developers, banned players, etc.).
    /// Handles permission checks, ban status verification, and player authorization.
    /// </summary>
    public static class SpecialUserRegistry
    {
        /// <summary>Developers with full cheat/admin permissions.</summary>
        public static SteamId[] Developers => new SteamId[]
        {
            new SteamId( 76561197994378293 ),
            new SteamId( 76561197968809491 ),
            new SteamId( 76561198414744723 ),
            new SteamId( 76561197996132951 ),
            new SteamId( 76561198027337770 ),
            new SteamId( 76561198390720898 ),
            new SteamId( 76561199001645276 ),
            new SteamId( 76561197996051523 ),
            new SteamId( 76561199816921659 )
        };
        
        /// <summary>
        /// Banned players with reasons. 
        /// To ban a player, add an entry here with their SteamId and the ban reason.
        /// </summary>
        public static readonly (SteamId steamId, string reason)[] BannedPlayers = new[]
        {
            (new SteamId( 76561198181055426 ), "Cheating, Griefing, Server Crashing, Large Forehead"),
			(new SteamId( 76561198049395102 ), "Harassing players and asking a minor to install discord")
        };
        
        /// <summary>Checks if a connection has admin privileges.</summary>
        public static bool CanCheat( this Connection connection )
        {
            // Developers is an expression-bodied property, so every call builds a fresh array
            // before Contains searches it.
            return Developers.Contains( connection.SteamId );
        }
        
        /// <summary>Executes a cheat function only if the connection has permission. Warns if unauthorized.</summary>
        public static void TryCheat( this Connection connection, Action cheatFunc )
        {
            if ( connection.CanCheat() )
            {
                cheatFunc();
            }
            else
            {
                // An unauthorized call never runs the callback; it only logs a warning naming the
                // connection.
                Log.Warning( $"Player {connection.DisplayName} attempted to cheat without permission." );
            }
        }

        /// <summary>Checks if a connection is banned from the server.</summary>
        public static bool IsBanned( this Connection connection )
        {
            // Compares the raw Value numbers rather than SteamId instances.
            return BannedPlayers.Any( banned => banned.steamId.Value == connection.SteamId.Value );
        }
        
        /// <summary>Gets the reason for ban, or default message if player is not banned.</summary>
        public static string GetBanReason( this Connection connection )
        {
            // When no entry matches, FirstOrDefault returns the default tuple, whose reason is
            // null, so the result falls back to "No reason specified".
            return BannedPlayers.FirstOrDefault( banned => banned.steamId.Value == connection.SteamId.Value ).reason 
                ?? "No reason specified";
        }
        
        /// <summary>Kicks a banned player with their ban reason. Logs the action to console.</summary>
        public static bool CheckBanStatus( this Connection connection )
        {
            if ( connection.IsBanned() )
            {
                var banReason = connection.GetBanReason();
                
                // Kick the player with ban reason
                connection.Kick( $"You are banned from this server. Reason: {banReason}" );
                
                Log.Info( $"Banned player {connection.DisplayName} ({connection.SteamId}) was disconnected. Reason: {banReason}" );
                // Returns true after the kick so the caller can stop handling this connection;
                // false means it is not in the ban list.
                return true;
            }
            
            return false;
        }
    }
}

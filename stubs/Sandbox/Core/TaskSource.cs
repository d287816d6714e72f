// Stand-in for the engine's per-component TaskSource (delays driven by the frame loop's clock).
using System.Collections.Concurrent;
using System.Threading;

namespace Sandbox;

public sealed class TaskSource
{
	readonly Component owner;
	internal TaskSource( Component owner ) => this.owner = owner;

	/// <summary>Completes on the frame loop after ms milliseconds of game time; never completes if the component is destroyed first.</summary>
	public Task Delay( int ms ) => Timers.Add( owner, ms / 1000f, false, null );
	public Task DelayRealtimeSeconds( float seconds ) => Timers.Add( owner, seconds, true, null );
}

/// <summary>Delays and Invoke callbacks, run by the frame loop once due.</summary>
static class Timers
{
	sealed record Timer( Component Owner, float Due, bool Realtime, Action Action, TaskCompletionSource Source );

	static readonly List<Timer> timers = new();
	internal static readonly FrameContext Context = new();

	internal static Task Add( Component owner, float seconds, bool realtime, Action action )
	{
		var source = action is null ? new TaskCompletionSource() : null;
		timers.Add( new Timer( owner, (realtime ? RealTime.Now : Time.Now) + seconds, realtime, action, source ) );
		return source?.Task;
	}

	/// <summary>Fires the timers that are due now (not ones added while firing), then runs posted continuations.</summary>
	internal static void Run()
	{
		var due = timers.Where( t => (t.Realtime ? RealTime.Now : Time.Now) + 0.0001f >= t.Due ).ToList();
		timers.RemoveAll( due.Contains );
		foreach ( var t in due )
		{
			if ( t.Owner is not null && !t.Owner.IsValid ) continue;
			if ( t.Action is not null ) Lifecycle.Safe( t.Action );
			else Lifecycle.Safe( () => t.Source.TrySetResult() );
		}
		Context.Pump();
	}

	internal static void Reset()
	{
		timers.Clear();
		Context.Clear();
	}

	/// <summary>Installed while the host runs frames, so awaits in game code resume on the frame loop.</summary>
	internal sealed class FrameContext : SynchronizationContext
	{
		readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new();
		public override void Post( SendOrPostCallback d, object state ) => queue.Enqueue( (d, state) );
		public override void Send( SendOrPostCallback d, object state ) => d( state );

		internal void Pump()
		{
			var count = queue.Count;
			while ( count-- > 0 && queue.TryDequeue( out var item ) ) Lifecycle.Safe( () => item.Item1( item.Item2 ) );
		}

		internal void Clear() => queue.Clear();
	}
}

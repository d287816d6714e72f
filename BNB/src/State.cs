namespace BNB;

/// <summary>
/// Implementers receive the state and its new stage each time the stage changes.
/// </summary>
public interface IStateStage
{
	public void OnStateStageChanged( State state, StateStage stage );
}

/// <summary>
/// Waiting is the zero value, so a stage that was never set reads as Waiting.
/// </summary>
public enum StateStage
{
	[System.ComponentModel.Description( "Waiting period for players to spawn." )]
	Waiting,
	[System.ComponentModel.Description( "Pre-round. Scoring/damage is prevented." )]
	Preparing,
	[System.ComponentModel.Description( "When the round is actively being played." )]
	Playing,
	[System.ComponentModel.Description( "The countdown before voting or a new round." )]
	Ended
}

/// <summary>
/// Each event's number comes from its declaration order, so new events belong at the end if the
/// numbers are stored.
/// </summary>
public enum StateEvent
{
	[System.ComponentModel.Description( "When you kill an enemy." )]
	Kill,
	Death,
	Suicide,
	[System.ComponentModel.Description( "When you get a headshot kill." )]
	Headshot,
	[System.ComponentModel.Description( "When you explode someone for all their health." )]
	Overkill,

	FriendlyFire,
	ZombieKill,
	Infection,
	FinalSurvivor,

	FlagCapture,
	[System.ComponentModel.Description( "When you kill a flag carrier." )]
	FlagDefend,
	[System.ComponentModel.Description( "When you bring your flag back somehow." )]
	FlagReturn,

	PointCapture,
	[System.ComponentModel.Description( "When a kill is related to defending the point." )]
	PointDefend,
	[System.ComponentModel.Description( "Awarded in intervals during capture." )]
	PointProgress,
}

/// <summary>
/// The mode's round state. Setting Stage to a new value tells every <see cref="IStateStage"/> in the
/// scene.
/// </summary>
public class State : Component
{
	/// <summary> The enabled state of the active scene. </summary>
	public static State Current => Game.ActiveScene?.GetAllComponents<State>().FirstOrDefault();

	/// <summary> Equipment IDs this state keeps out of loadouts. </summary>
	[Property] public List<string> DisallowedEquipment { get; set; } = new();

	private StateStage _stage;

	[Sync]
	public StateStage Stage
	{
		get => _stage;
		set
		{
			if ( _stage == value ) return;
			_stage = value;

			if ( Scene is not { } scene ) return;
			foreach ( var listener in scene.GetAllComponents<IStateStage>().ToList() )
				listener.OnStateStageChanged( this, value );
		}
	}

	/// <summary> True for a registered entry this state does not keep out. </summary>
	public bool AllowLoadoutEquip( string id )
	{
		return Equipment.TryGetEntryFromID( id, out _ ) && DisallowedEquipment?.Contains( id ) is not true;
	}
}

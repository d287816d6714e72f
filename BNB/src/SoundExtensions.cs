namespace BNB;

public static class SoundExtensions
{
	/// <summary> Plays the sound at the object's position on every client. </summary>
	public static void BroadcastSound( this GameObject gameObject, SoundEvent sound )
	{
		if ( gameObject.IsValid() && sound.IsValid() )
			PlaySoundAt( sound, gameObject.WorldPosition );
	}

	[Rpc.Broadcast]
	private static void PlaySoundAt( SoundEvent sound, Vector3 position )
	{
		Sound.Play( sound, position );
	}
}

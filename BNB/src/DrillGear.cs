/*
 * Runs a drill that spins up while primary is held. Spinning drains a capacity counter, which
 * recharges after release. On the owning client, Simulate sweeps a sphere along the view ray and
 * outlines the targeted voxel. At full spin it damages units or voxels, paced by a shared hit
 * timer, and adds one block to the owner's BlockGear when a voxel is removed. The synced
 * SpinSpeed, IsSpinning and HasTarget drive the third-person animation on proxies, which spawn
 * impacts through the broadcast RPC. SpinSpeed also scales move speed, the bone spin and the rev
 * sound.
 */
namespace BNB;

public class DrillGear : Equipment
{
	protected const string DRILL = "Drill";
	
	/// <summary>
	/// Shown on the display as a percentage. It falls by one per CapacityFrequency while spinning
	/// and recharges only up to 100.
	/// </summary>
	[Property, Category(DRILL), DefaultValue( 100 )] public int DrillCapacity { get; set; } = 100;
	[Property, Category(DRILL), DefaultValue( 1f ), Description("How long it takes to reduce capacity by 1.")] public float CapacityFrequency { get; set; } = 1;
	[Property, Category(DRILL), DefaultValue( 200f ) ] public float Reach { get; set; } = 200f;
	[Property, Category(DRILL), DefaultValue( 1f )] public float RechargePeriod { get; set; } = 1f;
	[Property, Category(DRILL), DefaultValue( 0.5f )] public float HitFrequency { get; set; } = 0.5f;
	/// <summary>
	/// The owner writes these synced values and proxies read them in Simulate to drive the
	/// third-person animation.
	/// </summary>
	[Sync, DefaultValue( 0f )] private float SpinSpeed { get; set; } = default;
	[Sync, DefaultValue( false )] private bool IsSpinning { get; set; } = default;
	/// <summary>
	/// Set by the "attacking" anim tag: true on Start and false on any other status.
	/// </summary>
	private bool _isPlayingSpinAnimation = false;
	[Sync, DefaultValue(false)] private bool HasTarget { get; set; } = default;

	/* Anims */
	[Property, Category( "Special" ), DefaultValue( 170f )] public float SpinSpeedUp { get; set; } = 170f;
	[Property, Category( "Special" ), DefaultValue( 70f )] public float SpinSpeedDown { get; set; } = 70f;
	[Property, Category( "Special" ), DefaultValue( 100f )] public float SpinSpeedLimit { get; set; } = 100f;
	[Property, Category( "Special" ), DefaultValue( 90f )] public float SpinSpeedThreshold { get; set; } = 90f;
	
	// Special Movement stuff	
	[Property, Feature("Positioning"), Group( "Viewmodel Offsets" )] public Vector3 IdleOffset { get; set; } = Vector3.Zero;
	[Property, Feature("Positioning"), Group( "Viewmodel Offsets" )] public Angles IdleAngles { get; set; } = Angles.Zero;
	
	[Property, Category(DRILL)] public SoundEvent HitSound { get; set; }
	[Property, Category(DRILL)] public SoundEvent ChargeWarning { get; set; }
	[Property, Category(DRILL)] public SoundEvent ChargeEmpty { get; set; }

	[Property, Group( "Visuals" ), Feature( "Visuals" )] public GameObject BlockImpact { get; set; }
	[Property, Group( "Visuals" ), Feature( "Visuals" )] public GameObject FleshImpact { get; set; }
	private ParticleEffect _impactEffect;
	
	private TextRenderer _textRenderer;
	
	[Property, Category("Special")] public SoundEvent RevSound {get;set;}
	[Property, Category("Special")] public Curve RevSoundPitch { get; set; } = Curve.Constant(0.75f);
	[Property, Category("Special")] public Curve RevSoundVolume { get; set; } = Curve.Constant(0.75f);
	public SoundHandle RevSoundHandle { get; set; }

	/// <summary>
	/// Speed scales from 1 at rest to 0.75 at SpinSpeedThreshold. For example, a SpinSpeed of 45
	/// remaps to 0.875.
	/// </summary>
	public override float MoveSpeedScale => base.MoveSpeedScale * MathX.Remap(SpinSpeed, 0f, SpinSpeedThreshold, 1f, 0.75f);
	private Transform DisplayAttachment => ViewmodelRenderer?.GetAttachment("display") ?? WorldTransform;
	private Transform MuzzleAttachment => ViewmodelRenderer?.GetAttachment("drill") ?? WorldTransform;
	/// <summary>
	/// These timers read as true once their time has passed. Each one is reloaded only where its
	/// action happens.
	/// </summary>
	private TimeUntil _HitDelay;
	private TimeUntil _CapacityUse;
	private TimeUntil _RegenTime;

	private void UpdateTextRenderer()
	{
		// The text stays blank while the owner is throwing a grenade or is dead.
		bool hasLocalPlayer = Owner.IsValid() && !(Owner.ThrowingGrenade) && Owner.IsAlive;
		if (!_textRenderer.IsValid())
		{
			_textRenderer = Components.Get<TextRenderer>();
			if (!_textRenderer.IsValid())
				return;
		}
            
		// Only the controlling client sees the capacity readout.
		_textRenderer.Enabled = !IsProxy && IsDeployed;
		if (!_textRenderer.Enabled)
			return;
            
		if (hasLocalPlayer)
		{
			_textRenderer.Text = $"{DrillCapacity}%";
		}
		else
		{
			_textRenderer.Text = "";
		}
            
		_textRenderer.WorldPosition = DisplayAttachment.Position;
		_textRenderer.WorldRotation = Owner.Camera.WorldRotation;
	}

	[Rpc.Broadcast( NetFlags.Reliable )]
	public void CreateImpactEffect( GameObject effect )
	{
		// A broadcast also reaches the caller, which already spawned its own effect in
		// RenderImpact, so only proxies go on.
		if ( !IsProxy || !effect.IsValid() ) return;
		
		if ( _impactEffect.IsValid() )
			_impactEffect.GameObject.DestroyImmediate();
		
		// Proxies place the effect at the "drill" attachment of the owner's world gear, falling
		// back to Transform.Zero.
		var muzzleAttch = ( Owner?.WorldGear?.GetAttachment( "drill" ) ?? global::Transform.Zero );
		var go = effect.Clone();
		go.BreakFromPrefab();
		go.SetParent( GameObject, true );
		go.WorldPosition = muzzleAttch.Position;
		_impactEffect = go.Components.Get<ParticleEffect>( true );
		
		UpdateImpactEffect();
	}

	private void UpdateImpactEffect()
	{
		if ( IsProxy || !_impactEffect.IsValid() || !ViewmodelRenderer.IsValid() ) return;
		
		var muzzleAttch = MuzzleAttachment;
		var angles = muzzleAttch.Rotation; 
		_impactEffect.Pitch = angles.Pitch();
		_impactEffect.Yaw = angles.Yaw();
		// Each call doubles the current constant scale. Callers run it once on a fresh clone, so
		// it ends at twice the prefab value.
		_impactEffect.Scale = ( _impactEffect.Scale.ConstantValue * 2f );
	}

	public bool TryHit( UnitComponent self )
	{
		if ( Scene.Trace.Ray( self.ViewRay, Reach )
		        .IgnoreGameObjectHierarchy( self.GameObject )
		        .WithoutTags( ["player_collider", "breakpiece", TAG_EQUIP] )
		        .UseHitboxes( true )
		        .Run() is { Hit: true } tr )
		{
			// Only hitbox hits that resolve to a UnitComponent count; world geometry returns
			// false.
			if ( tr.Hitbox?.GameObject?.Components?.Get<UnitComponent>() is { IsValid: true } unit )
			{
				// Hit Damage (for weapon)
				if ( _HitDelay && SpinSpeed >= SpinSpeedLimit )
				{
					unit.TryDamage( new DamageInfo()
					{
						Type = DamageType.Melee,
						Damage = 7,
						Limb = HitboxLimb.Other,
						Attacker = self,
						Gear = this,
						HitPosition = tr.EndPosition,
						LocalHitPosition = tr.EndPosition - unit.WorldPosition,
						LocalHitDirection = -tr.Direction
					} );
					return true;
				}
			}
		}
		
		return false;
	}

	private float _rot;

	public override bool CanAttack()
	{
		if ( !base.CanAttack() ) return false;
		var owner = Owner;
		if ( !owner.IsValid() ) return false;
		
		return !owner.Sprinting;
	}

	private TimeUntil _stopSpin;

	public override bool TryAttack()
	{
		if ( !CanAttack() ) return false;
		IsSpinning = true;
		// Keeps bots spinning for about two frames, after which Simulate clears IsSpinning, so
		// bots must call this every frame.
		_stopSpin = Time.Delta * 2f;
		return true;
	}

	public override void EquippedUpdate()
	{
		if ( IsProxy ) return;
		
		// Adds one point per RechargePeriod, and only while primary is up. With a period of 1,
		// going from 0 to 100 takes 100 seconds.
		if ( _RegenTime && DrillCapacity < 100 && !Input.Down( "Primary" ) )
		{
			_RegenTime = RechargePeriod;
			DrillCapacity++;
			ViewmodelRenderer?.SceneModel?.Attributes?.Set( "IsCharged", DrillCapacity > 20 );
		}
	}

	public override void Simulate()
	{
		// The "primary" trigger fires when the synced spin state and the playing animation
		// disagree, so it both starts and ends the spin animation.
		if ( IsProxy && Owner.IsValid() && Owner.Renderer.IsValid() )
		{
			if ( IsSpinning && !_isPlayingSpinAnimation )
			{
				Owner.Renderer.Set("primary", true);
			} 
			else if (!IsSpinning && _isPlayingSpinAnimation)
			{
				Owner.Renderer.Set("primary", true);
			}

			Owner.Renderer.Set("reload", HasTarget);
		}

		if ( IsProxy ) return;
	
		if ( !Owner.IsValid() || !ViewmodelRenderer.IsValid() ) return;

		var trace = Scene.Trace
			.Sphere(16f, Owner.ViewRay, Reach)
			.IgnoreGameObjectHierarchy( Owner.GameObject )
			.WithoutTags( TAG_EQUIP, "breakpiece", "water" )
			.HitTriggers()
			.Run();

		// Steps back half a block along the hit normal so the point falls inside the struck block
		// rather than on its face.
		var blockPos = VoxelMap.WorldToVoxel( trace.EndPosition - ( trace.Normal * VoxelMap.BlockSize / 2f ) );

		// Only human owners with charge get the outline, and only when the sphere hit the voxel
		// map.
		if ( !OwnerIsBot && DrillCapacity > 0 && trace is { Hit: true, Component: VoxelMap _ } )
		{
			Gizmo.Draw.LineThickness = 2f;
			Gizmo.Draw.LineBBox( BBox.FromPositionAndSize( blockPos * VoxelMap.BlockSize + VoxelMap.BlockSize / 2, VoxelMap.BlockSize + 0.2f ) );
			Gizmo.Draw.Color = Color.White.WithAlpha( 0.25f );
			Gizmo.Draw.SolidBox( BBox.FromPositionAndSize( blockPos * VoxelMap.BlockSize + VoxelMap.BlockSize / 2, VoxelMap.BlockSize + 0.2f ) );
		}

		ViewmodelRenderer?.Set( "warmup", Input.Down( "Primary" ) && DrillCapacity > 0 );

		var attacking = CanAttack();
		// Humans follow the input every frame, while bots rely on TryAttack and the _stopSpin
		// timer.
		if ( !OwnerIsBot )
		{
			IsSpinning = attacking && Input.Down( "Primary" );
		}
		else if ( _stopSpin )
			IsSpinning = false;
		
		// Spinning with zero capacity falls through to the spin-down branch.
		if ( IsSpinning && DrillCapacity > 0 )
		{
			// Drill Capacity Decrease After Holding
			if(_CapacityUse) 
				DecreaseCharge();
			
			// Check for flesh
			var shouldGiveFlesh = TryHit( Owner.Unit );
			
			// SpinSpeedUp is applied per second. At 170 with a limit of 100, full speed is reached
			// about 0.59 s from rest. Spin-down at 70 takes about 1.43 s.
			SpinSpeed = MathX.Clamp( SpinSpeed + ( SpinSpeedUp * Time.Delta ), 0f, SpinSpeedLimit );
			
			// trace.Hit counts any hit, triggers included, so the "shoot" animation can play on
			// non-voxel targets.
			HasTarget = (trace.Hit || shouldGiveFlesh) && SpinSpeed >= SpinSpeedLimit && DrillCapacity > 0;
			ViewmodelRenderer?.Set( "shoot", HasTarget );
			
			// DecreaseCharge may have emptied the drill earlier in this frame.
			if(DrillCapacity <= 0) return;
			
			// Hit CD
			if ( ( trace is { Hit: true, Component: VoxelMap _ } || shouldGiveFlesh ) && SpinSpeed >= SpinSpeedLimit && _HitDelay )
			{
				// Reloading here paces both voxel damage and the unit damage inside TryHit.
				_HitDelay = HitFrequency;
				GameObject.BroadcastSound( HitSound );
				
				// A flesh hit takes precedence and skips voxel damage entirely.
				if ( shouldGiveFlesh )
				{
					RenderImpact( FleshImpact ); return;
				}
				
				// A sphere touching a neighbour through a hole can name an already empty voxel.
				var hadVoxel = ( trace.Component as VoxelMap ).GetByOffset( blockPos ).HasVoxel;
				VoxelMap.Instance?.TryDamagePlayerRadius( blockPos, 12, 3.5f );
				
				// A block is granted only when the voxel existed before the damage and is gone
				// after, so hits that leave the block standing give nothing.
				if ( hadVoxel && !( trace.Component as VoxelMap ).GetByOffset( blockPos ).HasVoxel )
				{
					GiveBlocks( Owner.Inventory.Get<BlockGear>(), 1 );
				}
				
				RenderImpact( BlockImpact );
			}
		}
		else
		{
			SpinSpeed = MathX.Clamp( SpinSpeed - ( SpinSpeedDown * Time.Delta ), 0f, SpinSpeedLimit );
			ViewmodelRenderer?.Set( "shoot", false );
			ViewmodelRenderer?.Set( "warmup", false );
			HasTarget = false;
		}
	}

	private static void GiveBlocks( BlockGear block, int count )
	{
		// Nothing happens if the owner carries no BlockGear.
		if ( block.IsValid() )
			block.Count += count;
	}

	private void DecreaseCharge()
	{
		if ( !_CapacityUse ) return;
		
		DrillCapacity--;
		_CapacityUse = CapacityFrequency;

		// Capacity drops by one at a time, so these exact checks fire once on the way down. At the
		// default frequency a full drill empties after 100 s of spinning.
		if ( DrillCapacity == 20 )
		{
			GameObject.PlaySound( ChargeWarning );
		}

		if ( DrillCapacity == 0 )
		{
			GameObject.PlaySound( ChargeEmpty );
		}

		ViewmodelRenderer?.SceneModel?.Attributes?.Set( "IsCharged", DrillCapacity > 20 );
	}

	private void RenderImpact( GameObject effect )
	{
		if ( effect.IsValid() )
		{
			// Only one impact effect exists at a time; a new hit replaces the previous one.
			if ( _impactEffect.IsValid() ) 
				_impactEffect.GameObject.Destroy();

			var effectClone = effect.Clone();
			effectClone.SetParent( ViewmodelRenderer?.GameObject );
			effectClone.WorldPosition = MuzzleAttachment.Position;
			_impactEffect = effectClone.Components.Get<ParticleEffect>( true );
			UpdateImpactEffect();
		}
		// Called even when the effect is invalid; proxies drop it in CreateImpactEffect.
		CreateImpactEffect( effect );
	}
	
	protected override void OnUpdate()
	{
		base.OnUpdate();

		HandleSound();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		RevSoundHandle?.Stop();
	}

	public override void OnAnimTagEvent( SceneModel.AnimTagEvent animTagEvent )
	{
		if(animTagEvent.Name != "attacking") return;
		
		_isPlayingSpinAnimation = animTagEvent.Status == SceneModel.AnimTagStatus.Start;
	}

	public override void OnHolster( Player player )
	{
		base.OnHolster( player );
		// Resetting SpinSpeed makes a redeploy start from rest, with no rev sound or bone spin
		// carried over.
		SpinSpeed = 0;
		HandleSound(stop: true);
	}

	protected override void OnPreRender()
	{
		base.OnPreRender();
		if ( !GameObject.IsValid() ) return;

		UpdateTextRenderer();
		
		if ( IsProxy || !IsDeployed ) return;
		if ( !ViewmodelRenderer.IsValid() ) return;
		var model = ViewmodelRenderer.SceneModel;
		if ( !model.IsValid() ) return;

		var boneIndex = 1;

		var transform = model.GetBoneWorldTransform( boneIndex );

		// _rot grows without bound. At a SpinSpeed of 100 it advances 1000 degrees of pitch per
		// second.
		_rot += SpinSpeed * Time.Delta * 10;

		transform.Rotation *= Rotation.FromPitch( _rot );
		model.SetBoneWorldTransform( boneIndex, transform );
	}

	private void HandleSound(bool stop = false)
	{
		var player = Owner;
		// Holstering, not being deployed, or an invalid or dead owner each force the sound to
		// stop.
		stop = stop || !IsDeployed || !player.IsValid() || !player.IsAlive;
		
		if (stop || !RevSound.IsValid())
		{
			if (RevSoundHandle.IsValid())
			{
				RevSoundHandle.Stop();
				RevSoundHandle.Dispose();
				RevSoundHandle = null;
			}
			return;
		}
		
		// Normalizes spin to 0..1 for the curves. The Max guards against dividing by a zero limit.
		float normalizedSpeed = MathX.Clamp(SpinSpeed / MathF.Max(SpinSpeedLimit, 1f), 0f, 1f);
		
		float targetPitch    = RevSoundPitch.Evaluate( normalizedSpeed );
		float targetVolume   = RevSoundVolume.Evaluate( normalizedSpeed );
		
		var fromPos = Owner.ViewRay.Position;
		
		// The handle is created once and reused, then updated every frame until it is stopped.
		if (!RevSoundHandle.IsValid())
		{
			RevSoundHandle = Sound.Play( RevSound, fromPos );
			if ( RevSoundHandle.IsValid() )
				RevSoundHandle.TargetMixer = Audio.Mixer.FindMixerByName( "Effects" );
		}
		
		if (RevSoundHandle.IsValid())
		{
			RevSoundHandle.Volume = targetVolume;
			RevSoundHandle.Pitch = targetPitch;
			RevSoundHandle.Position = fromPos;
		}
	}
}

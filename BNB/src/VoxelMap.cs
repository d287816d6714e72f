namespace BNB;

/// <summary>
/// A grid of solid voxels, BlockSize units wide, counted from the world origin (keep the map object
/// there). It is its own collider: traces hit its solid voxels one by one and report this component.
/// </summary>
public class VoxelMap : Collider
{
	public const float BlockSize = 32f;

	/// <summary>
	/// Contacts are reported this far inside a voxel's face, so stepping half a block back along the
	/// normal from a half-block sphere trace lands inside the struck voxel, not on its face.
	/// </summary>
	private const float Skin = 0.01f;

	/// <summary> The enabled map of the active scene. </summary>
	public static VoxelMap Instance => Game.ActiveScene?.GetAllComponents<VoxelMap>().FirstOrDefault();

	/// <summary> Health a voxel is placed with. </summary>
	[Property] public int VoxelHealth { get; set; } = 100;

	private readonly Dictionary<Vector3Int, int> _voxels = new();

	public readonly record struct Voxel( int Health )
	{
		public bool HasVoxel => Health > 0;
	}

	public static Vector3Int WorldToVoxel( Vector3 position ) => new( Cell( position.x ), Cell( position.y ), Cell( position.z ) );

	private static int Cell( float value ) => (int)MathF.Floor( value / BlockSize );

	public Voxel GetByOffset( Vector3Int position ) => new( _voxels.GetValueOrDefault( position ) );

	public void SetVoxel( Vector3Int position, bool solid = true )
	{
		if ( solid ) _voxels[position] = VoxelHealth;
		else _voxels.Remove( position );
	}

	/// <summary>
	/// Damages the voxels whose centres lie within radius (in voxels) of position: full damage at the
	/// centre, falling off to none at the edge. Voxels brought to zero are emptied. False if none was
	/// damaged.
	/// </summary>
	public bool TryDamagePlayerRadius( Vector3Int position, int damage, float radius )
	{
		var damaged = false;
		var r = (int)MathF.Ceiling( radius );
		for ( var x = -r; x <= r; x++ )
		for ( var y = -r; y <= r; y++ )
		for ( var z = -r; z <= r; z++ )
		{
			var offset = new Vector3Int( x, y, z );
			var distance = ((Vector3)offset).Length;
			var amount = (int)MathF.Round( damage * (1f - distance / MathF.Max( radius, 0.001f )) );
			var pos = position + offset;
			if ( amount <= 0 || !_voxels.TryGetValue( pos, out var health ) ) continue;

			damaged = true;
			if ( health <= amount ) _voxels.Remove( pos );
			else _voxels[pos] = health - amount;
		}
		return damaged;
	}

	protected override BBox LocalBounds => _voxels.Count == 0 ? default
		: new BBox( _voxels.Keys.Select( v => v * BlockSize ).Aggregate( Vector3.Min ), _voxels.Keys.Select( v => v * BlockSize + BlockSize ).Aggregate( Vector3.Max ) );

	/// <summary> The nearest solid voxel along the sweep. </summary>
	protected override bool Sweep( Vector3 start, Vector3 dir, float maxDistance, float radius, out float distance, out Vector3 normal )
	{
		distance = float.MaxValue;
		normal = -dir;
		foreach ( var pos in _voxels.Keys )
		{
			var box = new BBox( pos * BlockSize, pos * BlockSize + BlockSize ).Grow( radius - Skin );
			if ( SweepBox( box, start, dir, maxDistance, out var d, out var n ) && d < distance )
				(distance, normal) = (d, n);
		}
		return distance <= maxDistance;
	}
}
